/*
 * Name: Log.cs
 * Purpose: Appends timestamped lines to the log file.
 */

using System;
using System.IO;

namespace ParticleFramework
{
    static class Log
    {
        private static string logFile;
        private static object writing = new object();

        public static bool Initialize(string path)
        {
            try
            {
                File.AppendAllText(path, "");
                logFile = path;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void Info(string message)
        {
            write("INFO", message);
        }

        public static void Error(string message)
        {
            write("ERROR", message);
        }

        private static void write(string level, string message)
        {
            // A line that can't be written is lost: logging never stops the thread that logs.
            lock (writing)
            {
                try
                {
                    if (logFile != null)
                        File.AppendAllText(logFile, "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " + level + " " + message + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
