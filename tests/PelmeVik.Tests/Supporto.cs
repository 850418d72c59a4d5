/*
 * Runs every test body on one background STA thread that has a Windows Forms synchronization
 * context. Each run opens a fresh frmMain, and afterwards the form and any other open forms are
 * disposed. Dialoghi checks the open forms on a 100 ms timer: it records and answers message boxes
 * and runs actions that tests supply for other windows. Ui also wraps reflection access to
 * non-public fields, methods and handlers, and provides waits that keep pumping messages. Server
 * reads the SQLite database under the server data folder, so tests can check what the program
 * wrote there.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using GalmeTor.PelmeVik.Forms;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace GalmeTor.PelmeVik.Tests
{
    /// <summary>frmMain come la apre il programma, su un thread con il ciclo dei messaggi di Windows Forms.</summary>
    internal static class Ui
    {
        // Sotto Mono il contesto di sincronizzazione di Windows Forms serve un solo thread: tutti i test lo condividono.
        private static readonly BlockingCollection<Action> _lavori = new BlockingCollection<Action>();

        /// <summary>
        /// Runs once, on first use of Ui, and starts the single worker thread that executes queued
        /// jobs in order for the rest of the process. STA is needed for Windows Forms. IsBackground
        /// lets the test process exit while the thread is still blocked on the empty queue.
        /// </summary>
        static Ui()
        {
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action lavoro in _lavori.GetConsumingEnumerable())
                    lavoro();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Queues the body on the UI thread and blocks the caller until it finishes. Any exception
        /// is rethrown on the caller's thread, and ExceptionDispatchInfo keeps the original stack
        /// trace.
        /// </summary>
        public static void Esegui(Action<frmMain, Dialoghi> corpo)
        {
            Exception errore = null;
            using (ManualResetEventSlim fatto = new ManualResetEventSlim())
            {
                _lavori.Add(() =>
                {
                    // Removing the key before each form opens discards settings saved by earlier
                    // tests. The false argument means a missing key is not an error.
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\GalmeTor\PelmeVik", false);
                    // Dialoghi is created before the form, so its timer is already running to
                    // answer any dialog that appears during startup.
                    Dialoghi dialoghi = new Dialoghi();
                    frmMain form = new frmMain();
                    try
                    {
                        form.Show();
                        Attendi(() => Campo<Label>(form, "lblVersion").Text.Length > 0);
                        Pausa(500);
                        corpo(form, dialoghi);
                    }
                    catch (Exception ex)
                    {
                        errore = ex;
                    }
                    // Emptying Risposte stops test actions from being started on windows that are
                    // about to be disposed.
                    dialoghi.Risposte = new Func<Form, Action>[0];
                    // Disposes every other form still open, such as a dialog a test left behind,
                    // so the next test does not inherit it.
                    Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Dispose());
                    form.Dispose();
                    dialoghi.Dispose();
                    // Exceptions from the body were caught above, so a failing body still reaches
                    // this point and releases the waiting caller.
                    fatto.Set();
                });
                fatto.Wait();
            }
            if (errore != null)
                ExceptionDispatchInfo.Capture(errore).Throw();
        }

        /// <summary>
        /// Checks the condition every 20 ms and calls DoEvents between checks. That pumping is what
        /// lets the form's timers, Dialoghi's timer and BeginInvoke callbacks run while a test
        /// waits on the UI thread. Throws TimeoutException once more than secondi seconds have
        /// passed (default 20).
        /// </summary>
        public static void Attendi(Func<bool> condizione, int secondi = 20)
        {
            Stopwatch cronometro = Stopwatch.StartNew();
            while (!condizione())
            {
                if (cronometro.Elapsed.TotalSeconds > secondi)
                    throw new TimeoutException("Condizione non raggiunta");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Unlike Thread.Sleep, this pause keeps pumping messages, so timers and dialogs keep
        /// working while it lasts.
        /// </summary>
        public static void Pausa(int millisecondi)
        {
            Stopwatch cronometro = Stopwatch.StartNew();
            Attendi(() => cronometro.ElapsedMilliseconds >= millisecondi);
        }

        /// <summary>
        /// Reads an instance field by name, public or not. If no field has that name, GetField
        /// returns null and the call throws NullReferenceException.
        /// </summary>
        public static T Campo<T>(object oggetto, string nome)
        {
            return (T)oggetto.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(oggetto);
        }

        public static void Imposta(object oggetto, string nome, object valore)
        {
            oggetto.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(oggetto, valore);
        }

        /// <summary>
        /// Finds a method by name only, so the arguments must match that method's parameters; the
        /// return value comes back boxed.
        /// </summary>
        public static object Chiama(object oggetto, string metodo, params object[] argomenti)
        {
            return oggetto.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(oggetto, argomenti);
        }

        /// <summary>Un gestore d'evento del form, come lo chiama il controllo.</summary>
        public static void Evento(object oggetto, string gestore)
        {
            // Passes the object itself as sender and EventArgs.Empty, so the handler runs whatever
            // the visibility or enabled state of the control.
            Chiama(oggetto, gestore, oggetto, EventArgs.Empty);
        }

        public static void Clicca(Form form, string pulsante)
        {
            Campo<Button>(form, pulsante).PerformClick();
        }

        /// <summary>
        /// Fills both boxes and then invokes the login handler. The result is not checked here, so
        /// callers wait for the login button to hide.
        /// </summary>
        public static void Login(frmMain form, string utente, string password)
        {
            Campo<TextBox>(form, "txtUtente").Text = utente;
            Campo<TextBox>(form, "txtPassword").Text = password;
            Evento(form, "cmdLogin_Click");
        }
    }

    /// <summary>Risponde alle finestre modali aperte durante un test e ne annota i messaggi.</summary>
    internal sealed class Dialoghi : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks on the shared UI thread, so Controlla runs only while that
        /// thread pumps messages: during Attendi, or inside a modal dialog's own loop.
        /// </summary>
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };
        /// <summary>
        /// A form can stay open across several ticks, so this set makes sure each one is handled
        /// only once.
        /// </summary>
        private readonly HashSet<Form> _gestite = new HashSet<Form>();

        public readonly List<string> Messaggi = new List<string>();
        /// <summary>
        /// Every recorded message box is answered with this result. Tests switch it to No or Yes to
        /// decline or accept prompts.
        /// </summary>
        public DialogResult RispostaMessaggi = DialogResult.OK;
        /// <summary>Per ogni finestra aperta: l'azione che la gestisce, o null.</summary>
        public Func<Form, Action>[] Risposte = new Func<Form, Action>[0];

        public Dialoghi()
        {
            _timer.Tick += (sender, e) => Controlla();
            _timer.Start();
        }

        public void AttendiMessaggio(string testo)
        {
            // Matches a substring, so the expected text can be just part of the message.
            Ui.Attendi(() => Messaggi.Any(m => m.Contains(testo)));
        }

        private void Controlla()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || _gestite.Contains(form))
                    continue;
                // Message boxes are recognised by type name, and their text is read from the
                // non-public msgbox_text field. Setting DialogResult on a modal form closes it
                // with that result.
                if (form.GetType().Name == "MessageBoxForm")
                {
                    _gestite.Add(form);
                    Messaggi.Add(Ui.Campo<string>(form, "msgbox_text"));
                    form.DialogResult = RispostaMessaggi;
                }
                else
                {
                    // L'azione si esegue fuori dal Tick: le finestre modali che apre sono gestite a loro volta.
                    Action azione = Risposte.Select(risposta => risposta(form)).FirstOrDefault(a => a != null);
                    // The first non-null action wins. The form is marked as handled only when an
                    // action exists, so a window that has no action yet is checked again on later
                    // ticks.
                    if (azione != null && _gestite.Add(form))
                        form.BeginInvoke(azione);
                }
            }
        }

        public void Dispose()
        {
            // Disposing the timer stops further ticks, so this instance no longer touches any
            // window.
            _timer.Dispose();
        }
    }

    /// <summary>Il database e i file del sostituto dei server, per verificare quello che vi scrive il programma.</summary>
    internal static class Server
    {
        /// <summary>
        /// Resolved from the test binary folder, five levels up, into stubs/Server/data.
        /// </summary>
        public static readonly string Cartella = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Server/data"));

        public static DataTable Query(string sql, params object[] valori)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(Cartella, "pelmevik.db")))
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                cmd.CommandText = sql;
                for (int i = 0; i < valori.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, valori[i]);
                DataTable tabella = new DataTable();
                using (SqliteDataReader reader = cmd.ExecuteReader())
                    tabella.Load(reader);
                return tabella;
            }
        }
    }
}
