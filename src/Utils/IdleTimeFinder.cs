/*
 * Returns the milliseconds since the last keyboard or mouse input, using the tick count that
 * GetLastInputInfo records.
 */
using System;
using System.Runtime.InteropServices;

namespace GalmeTor.PelmeVik.Utils
{
    public static class IdleTimeFinder
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        public static long GetIdleTime()
        {
            LASTINPUTINFO lastInput = new LASTINPUTINFO();
            lastInput.cbSize = (uint)Marshal.SizeOf(lastInput);
            GetLastInputInfo(ref lastInput);
            // Both values are 32-bit tick counts that wrap after about 49.7 days. Subtracting them
            // as uint keeps the difference correct across a wrap; for example, 5 minus 4294967290
            // gives 11.
            return unchecked((uint)Environment.TickCount - lastInput.dwTime);
        }
    }
}
