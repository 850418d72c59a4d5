/*
 * Shared constant strings, here the text for a disconnection in progress.
 */
namespace GalmeTor.PelmeVik.Utils
{
    public static class Costanti
    {
        public static class Msg
        {
            public const string DisconnessioneInCorso = "Disconnessione in corso...";
        }
    }
}
