/*
 * Folder paths used by the program. Most are fixed under C:\GBCloud, but the message folder comes
 * from application settings. Because the properties are expression-bodied, each read re-evaluates,
 * so PathFileMessaggi always reflects the current Settings.Default value.
 */
using GalmeTor.PelmeVik.Properties;

namespace GalmeTor.PelmeVik.Opz
{
    public static class Opzioni
    {
        public static string PathFilePDF => @"C:\GBCloud\PDF";
        public static string PathFileTelematici => @"C:\GBCloud\Telematici";
        public static string PathFileMessaggi => Settings.Default.PathFileMessaggi;
        public static string PathFatturaElettronica => @"C:\GBCloud\FatturaElettronica";
        public static string PathDownload => @"C:\GBCloud\Download";
        public static string PathFileSupporto => @"C:\GBCloud\Supporto";
        public static string PathFileServiziMassiviAde => @"C:\GBCloud\ServiziMassiviAde";
    }
}
