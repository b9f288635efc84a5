/*
 * Sends debug lines, and errors as the exception's full text with its stack trace, to the
 * listeners configured for System.Diagnostics.Trace.
 */
using System;
using System.Diagnostics;

namespace zenlera.Etikettierung.Core
{
    /// <summary>
    /// Logging through System.Diagnostics.Trace.
    /// </summary>
    public static class TraceLogger
    {
        public static void LogDebug(string _Message)
        {
            Trace.WriteLine(_Message);
        }

        public static void LogError(Exception _Exception)
        {
            Trace.TraceError(_Exception.ToString());
        }
    }
}
