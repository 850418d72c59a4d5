/*
 * Writes log lines to a fixed file. Log prefixes a day-first date with 24-hour time and passes the
 * line to ScriviLogV2, which appends it with a newline.
 */
using System;
using System.IO;

namespace GalmeTor.PelmeVik.Utils
{
    public static class Utils
    {
        private const string FileLog = @"C:\GBCloud\Prog\PelmeVik.log";

        public static bool SessioneAttiva;

        public static void Log(string testo)
        {
            ScriviLogV2(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + testo);
        }

        public static void ScriviLogV2(string testo)
        {
            // Only IOException is ignored, so a locked file just drops the line, while other
            // exceptions still reach the caller.
            try
            {
                File.AppendAllText(FileLog, testo + Environment.NewLine);
            }
            catch (IOException)
            {
                //ignore
            }
        }
    }
}
