/*
 * Holds an IP address and a port, both kept as strings.
 */
namespace GalmeTor.PelmeVik.ObjectModel
{
    public class IndirizzoPagheWeb
    {
        public string IndirizzoIp { get; set; }
        public string Porta { get; set; }
    }
}
