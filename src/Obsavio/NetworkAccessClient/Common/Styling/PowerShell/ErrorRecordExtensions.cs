using System.Diagnostics;
using System.Management.Automation;

namespace Obsavio.NetworkAccessClient.Common.Styling.PowerShell
{
    public static class ErrorRecordExtensions
    {
        /// <summary>Writes the error's message for the user and logs the whole record to Trace.</summary>
        public static ErrorRecord WriteAndLogError(this ErrorRecord record)
        {
            MainStyler.Instance.Error(record.Exception.Message);
            Trace.WriteLine(record.ToString());
            return record;
        }
    }
}
