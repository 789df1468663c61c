using System;

namespace Obsavio.NetworkAccessClient.Common.Styling
{
    /// <summary>Writes warnings and errors for the user to the console, coloured unless disabled.</summary>
    public class MainStyler
    {
        public static MainStyler Instance { get; } = new MainStyler();
        private bool _colours = true;

        /// <summary>Switches colours off, so that the lines are plain text in the PowerShell host.</summary>
        public void Disabled() => _colours = false;

        public void Error(string message) => Write(Console.Error, "ERROR", ConsoleColor.Red, message);

        public void Warning(string message) => Write(Console.Out, "WARNING", ConsoleColor.Yellow, message);

        private void Write(System.IO.TextWriter writer, string label, ConsoleColor colour, string message)
        {
            if (_colours) Console.ForegroundColor = colour;
            writer.WriteLine($"{label}: {message}");
            if (_colours) Console.ResetColor();
        }
    }
}
