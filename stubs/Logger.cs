// Replacement for the maker's logger, which is not in the repo: only the member the event bus calls.
using System;

namespace TorviNex.Logger
{
    public static class Logger
    {
        /// <summary>
        /// Writes one line to standard error: the message and the context it was handed.
        /// </summary>
        public static void Warn(string message, object context)
        {
            Console.Error.WriteLine("WARN: " + message + " (" + context + ")");
        }
    }
}
