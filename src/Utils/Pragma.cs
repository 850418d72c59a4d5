namespace GalmeTor.PelmeVik.Utils
{
    public static class Pragma
    {
#if DEBUG
        public static bool IsDebug = true;
#else
        public static bool IsDebug = false;
#endif
    }
}
