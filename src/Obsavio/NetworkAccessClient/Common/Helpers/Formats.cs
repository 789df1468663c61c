using System.Globalization;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    public static class Formats
    {
        /// <summary>A byte count with thousands separators, such as 1,234,567.</summary>
        public static string ToDecimalFormat(this long bytes) => bytes.ToString("N0", CultureInfo.InvariantCulture);

        /// <summary>A speed in bytes a second, in the largest unit that keeps it at 1 or more.</summary>
        public static string ToSpeedFormat(this double bytesPerSecond)
        {
            string[] units = { "B/s", "KB/s", "MB/s", "GB/s" };
            int unit = 0;
            while (bytesPerSecond >= 1024 && unit < units.Length - 1)
            {
                bytesPerSecond /= 1024;
                unit++;
            }
            return bytesPerSecond.ToString("0.##", CultureInfo.InvariantCulture) + " " + units[unit];
        }
    }
}
