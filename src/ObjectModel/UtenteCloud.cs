/*
 * Flat record that combines a cloud user's credentials with licence, program path, server and
 * address fields, so one object carries them all.
 */
using System;

namespace GalmeTor.PelmeVik.ObjectModel
{
    public class UtenteCloud
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string PasswordMD5 { get; set; }
        public int PasswordScaduta { get; set; }
        public long IdTsc { get; set; }
        public int AttivoUtenteSpecifico { get; set; }
        public Guid ServerId { get; set; }
        public string ExePath { get; set; }
        public string WorkDir { get; set; }
        public string Domain { get; set; }
        public string CloudIpAddress { get; set; }
        public int attivo { get; set; }
        public string messaggioattivo { get; set; }
        /// <summary>
        /// frmResetPassword uses Licenza to fetch the user's e-mail addresses, and a null user
        /// there becomes an empty licence string.
        /// </summary>
        public string Licenza { get; set; }
        public string VersioniBeta { get; set; }
        public string IdanaclickGuid { get; set; }
        public string Denominazione { get; set; }
        public string TipoCloud { get; set; }
        public string ServerNote { get; set; }
        public string DES_PWD_LIC { get; set; }
        /// <summary>
        /// ServerAbilitato and IsServerInManutenzione are integers here, while
        /// ServerSettingsCloudStart holds them as booleans, so copying between the two types needs
        /// a conversion.
        /// </summary>
        public int ServerAbilitato { get; set; }
        public string DominioServer { get; set; }
        public int Porta { get; set; }
        public string IndirizzoIpPrivato { get; set; }
        public int IsServerInManutenzione { get; set; }
        public string MessaggioManutenzione { get; set; }
        public int IdCloud { get; set; }
        public string DominioDC { get; set; }
        public int IndirizziIpCloud_Id { get; set; }
        public string IndirizzoIpPubblico { get; set; }
    }
}
