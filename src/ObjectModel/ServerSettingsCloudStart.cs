/*
 * Describes one cloud server: enabled and maintenance flags as booleans, its domain, port and
 * private IP, the maintenance message, and its GUID and numeric cloud identifiers.
 */
using System;

namespace GalmeTor.PelmeVik.ObjectModel
{
    public class ServerSettingsCloudStart
    {
        public bool ServerAbilitato { get; set; }
        public string ServerNote { get; set; }
        public string TipoCloud { get; set; }
        public string DominioServer { get; set; }
        public int Porta { get; set; }
        public string IndirizzoIpPrivato { get; set; }
        public bool IsServerInManutenzione { get; set; }
        public string MessaggioManutenzione { get; set; }
        public Guid ServerId { get; set; }
        public int IdCloud { get; set; }
        public string DominioDC { get; set; }
    }
}
