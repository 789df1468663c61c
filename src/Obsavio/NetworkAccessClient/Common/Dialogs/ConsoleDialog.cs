using System;

namespace Obsavio.NetworkAccessClient.Common.Dialogs
{
    /// <summary>Questions asked on the console, read key by key as the master password prompt is.</summary>
    public static class ConsoleDialog
    {
        /// <summary>Asks the question and returns true for an answer that starts with y.</summary>
        public static bool Confirm(string question)
        {
            Console.Write($"{question} [y/N] ");
            string answer = "";
            ConsoleKeyInfo key;
            while ((key = Console.ReadKey(false)).Key != ConsoleKey.Enter)
            {
                if (key.Key == ConsoleKey.Backspace) { if (answer.Length > 0) answer = answer[..^1]; }
                else answer += key.KeyChar;
            }
            Console.WriteLine();
            return answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase);
        }
    }
}
