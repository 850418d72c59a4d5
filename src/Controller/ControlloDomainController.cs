/*
 * Picks the URL scheme for a cloud type, and the domain-controller address for a user with a
 * fallback to their private IP.
 */
using GalmeTor.PelmeVik.ObjectModel;

namespace GalmeTor.PelmeVik.Controller
{
    public static class ControlloDomainController
    {
        public static string GetProtocollo(string tipoCloud)
        {
            // The match is exact and case-sensitive: only "azure" gives https, and any other
            // value, including null, gives http.
            return tipoCloud == "azure" ? "https://" : "http://";
        }

        public static string GetIpDcGiusto(UtenteCloud utente)
        {
            // If DominioDC is null or empty, the private IP is returned instead.
            return string.IsNullOrEmpty(utente.DominioDC) ? utente.IndirizzoIpPrivato : utente.DominioDC;
        }
    }
}
