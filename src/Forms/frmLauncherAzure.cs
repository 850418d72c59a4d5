using GalmeTor.PelmeVik.ObjectModel;

namespace GalmeTor.PelmeVik.Forms
{
    /// <summary>
    /// Il desktop remoto dei server azure e galmetor: l'indirizzo viene dall'heartbeat.
    /// </summary>
    public class frmLauncherAzure : frmLauncher
    {
        public frmLauncherAzure(UtenteCloud utente) : base(utente)
        {
        }

        protected override void ImpostaIndirizzo()
        {
            Rc.Server = _utente.DominioServer;
            Rc.Port = _utente.Porta;
        }
    }
}
