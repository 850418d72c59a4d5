/*
 * Watches a folder for newly created files and shows a tray balloon once for each new full path.
 * Run binds the owner form and starts the watcher, Resetta restarts event raising, and
 * AzzeraListaFileNotificati clears the list of paths already reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GalmeTor.PelmeVik.Forms;

namespace GalmeTor.PelmeVik.Controller
{
    /// <summary>
    /// Controlla una cartella condivisa con la sessione cloud e notifica i nuovi file.
    /// </summary>
    public class ControllaFile
    {
        /// <summary>
        /// Full paths already notified. It is shared between the watcher's thread and callers, so
        /// every access is locked.
        /// </summary>
        private readonly List<string> _listaFileNotificati = new List<string>();
        private FileSystemWatcher _watcher;
        private frmMain _owner;

        public void Run(frmMain owner, string path)
        {
            _owner = owner;
            // If the folder does not exist, no watcher is created, and Resetta later does nothing.
            if (!Directory.Exists(path))
                return;

            _watcher = new FileSystemWatcher(path);
            _watcher.Created += Watcher_Created;
            _watcher.EnableRaisingEvents = true;
        }

        public void Resetta()
        {
            if (_watcher == null)
                return;

            // Turning event raising off and back on restarts monitoring on the same watcher.
            _watcher.EnableRaisingEvents = false;
            _watcher.EnableRaisingEvents = true;
        }

        public void AzzeraListaFileNotificati()
        {
            lock (_listaFileNotificati)
                _listaFileNotificati.Clear();
        }

        /// <summary>
        /// Without a SynchronizingObject, FileSystemWatcher raises this event on a thread-pool
        /// thread, which is why it takes the lock and marshals to the UI thread.
        /// </summary>
        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            lock (_listaFileNotificati)
            {
                // The same path is notified only once until the list is cleared, even if the file
                // is deleted and created again.
                if (_listaFileNotificati.Contains(e.FullPath))
                    return;
                _listaFileNotificati.Add(e.FullPath);
            }

            // BeginInvoke queues the balloon update on the owner's UI thread without blocking the
            // watcher thread; the balloon shows for 5000 ms.
            _owner.BeginInvoke(new Action(() =>
            {
                _owner.notifyIcon.BalloonTipTitle = "PelmeVik";
                _owner.notifyIcon.BalloonTipText = "Nuovo file: " + e.Name;
                _owner.notifyIcon.ShowBalloonTip(5000);
            }));
        }
    }
}
