/*
 * Backup schedule fields: the day and Programmato as integers, the time and SchedulazioneGiorni as
 * strings.
 */
namespace GalmeTor.PelmeVik.ObjectModel
{
    public class ServerCloud
    {
        public int GiornoBackup { get; set; }
        public string OraBackup { get; set; }
        public int Programmato { get; set; }
        public string SchedulazioneGiorni { get; set; }
    }
}
