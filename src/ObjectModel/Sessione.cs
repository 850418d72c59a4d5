/*
 * Holds one session's data: user, cloud and public addresses, PC name, operating system, client
 * version, and the connection figures Ping, VelocitaMb and CheckBandaDebole. It also carries the
 * IdTsc, ServerId and IdCloud identifiers, and SessioneAttiva is an integer rather than a boolean.
 */
using System;

namespace GalmeTor.PelmeVik.ObjectModel
{
    public class Sessione
    {
        public long IdTsc { get; set; }
        public string Username { get; set; }
        public string IpCloud { get; set; }
        public DateTime DataSessione { get; set; }
        public string IndirizzoIpPubblico { get; set; }
        public string NomePc { get; set; }
        public int SessioneAttiva { get; set; }
        public string VersioneCloudStart { get; set; }
        public int CheckBandaDebole { get; set; }
        public long Ping { get; set; }
        public double VelocitaMb { get; set; }
        public string SistemaOperativo { get; set; }
        public Guid ServerId { get; set; }
        public int IdCloud { get; set; }
    }
}
