/*
 * Console logging helpers. Log.Report prints when the static Enabled flag is set. Logger reports
 * Begin when constructed and End on Dispose, so wrapping work in a using block brackets it with
 * two log lines.
 */
using System;

namespace Tiled2Unity
{
    public static class Log
    {
        public static void Report(string msg)
        {
            if (Log.Enabled)
            {
                Console.WriteLine(msg);
            }
        }

        public static void Report(string fmt, params object[] args)
        {
            string msg = string.Format(fmt, args);
            Report(msg);
        }

        /// <summary>
        /// Fixed at true, so every Report call prints.
        /// </summary>
        private static readonly bool Enabled = true;
    }

    /// <summary>
    /// Logger class used to Report when entering and exiting scope
    /// </summary>
    public class Logger : IDisposable
    {
        public Logger(string fmt, params object[] args)
            : this(string.Format(fmt, args))
        {
        }

        public Logger(string message)
        {
            this.message = message;
            Log.Report("[Tiled2Unity]Begin: {0}", this.message);
        }

        public void Dispose()
        {
            Log.Report("[Tiled2Unity]End: {0}", this.message);
        }

        private readonly string message;
    }
}
