/*
 * Test harness that runs CurrencyX in-process against a local HTTP server, which every web request
 * goes through. CStubServer is created once per test run and shared by every class in the "stubs"
 * collection, so its rate and version-info copies, the process-wide default proxy and the PATH
 * change are shared state. Tests must restore them after changing them. CApp starts the main form
 * on its own STA thread. It then drives it by posting work to that thread, reads its private
 * fields by reflection, and polls with Until for anything another thread shows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CurrencyX.Tests {
    /// <summary>
    /// The stand-in server of stubs/, on a free port, as the proxy of every request,
    /// with its own copies of the rates and version-info files; and a system tray for the tray icon.
    /// </summary>
    public class CStubServer : IDisposable {
        #region Variables
        public readonly string m_rates;
        public readonly string m_versionInfo;
        public readonly string m_browserLog;
        public readonly WebProxy m_proxy;
        /// <summary>
        /// A fresh directory per run, so the copied files can be edited without touching stubs/,
        /// and Dispose can delete it whole.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "currencyx-" + Guid.NewGuid());
        private readonly List<string> m_log = new List<string>();
        private readonly Process m_server;
        /// <summary>
        /// A field initializer, so the tray process starts before the constructor body runs and
        /// before any form creates its tray icon.
        /// </summary>
        private readonly Process m_tray = Process.Start("trayer");
        #endregion

        public CStubServer() {
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' directory until a parent holds stubs/server.py;
            // TrimEnd removes a trailing '/' so GetDirectoryName drops a whole directory level.
            while (!File.Exists(Path.Combine(stubs, "stubs", "server.py"))) {
                stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
            }
            stubs = Path.Combine(stubs, "stubs");
            Directory.CreateDirectory(m_dir);
            m_rates = Path.Combine(m_dir, "rates.txt");
            m_versionInfo = Path.Combine(m_dir, "version-info.txt");
            m_browserLog = Path.Combine(m_dir, "browser.log");
            File.Copy(Path.Combine(stubs, "rates.txt"), m_rates);
            File.Copy(Path.Combine(stubs, "version-info.txt"), m_versionInfo);

            // Port 0 lets the server pick a free port; the server receives the paths of the
            // copies, so tests change what it serves by editing those files.
            var psi = new ProcessStartInfo("python3", "server.py --port 0 --rates " + m_rates
                                           + " --version-info " + m_versionInfo);
            psi.WorkingDirectory = stubs;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            m_server = Process.Start(psi);
            // Stderr lines arrive on a worker thread while Asked reads the list from the test
            // thread, hence the lock on both sides.
            m_server.ErrorDataReceived += (s, e) => { lock (m_log) m_log.Add(e.Data); };
            m_server.BeginErrorReadLine();
            // The first stdout line is read as the port number, which blocks until the server has
            // printed it.
            m_proxy = new WebProxy("127.0.0.1", int.Parse(m_server.StandardOutput.ReadLine()));
            // Sets the default proxy for the whole process, so the application's requests reach
            // this server without any change to the application.
            WebRequest.DefaultWebProxy = m_proxy;
            // Prepends stubs/ with the Unix ':' separator, so programs the application launches by
            // name are found there before the system ones.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            // The Update test reads the opened location back from this file.
            Environment.SetEnvironmentVariable("BROWSER_LOG", m_browserLog);
        }

        /// <summary>
        /// Whether the quote service was asked for these symbols (its log line can come a little late).
        /// </summary>
        public bool Asked(string quotes) {
            return CApp.Until(() => {
                // Matches the list followed by a space, so "HKD,CAD" does not match a longer list
                // that starts with it; null entries come from the end-of-stream event.
                lock (m_log) return m_log.Any(l => l != null && l.Contains("hq.sinajs.cn/list=" + quotes + " "));
            }, 2000);
        }

        /// <summary>
        /// A proxy on a port where nothing listens.
        /// </summary>
        public WebProxy ClosedProxy() {
            // Port 0 gives a free port, which is read and then released, so for a while afterwards
            // nothing listens on it.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var proxy = new WebProxy("127.0.0.1", ((IPEndPoint)closed.LocalEndpoint).Port);
            closed.Stop();
            return proxy;
        }

        public void Dispose() {
            m_server.Kill();
            m_tray.Kill();
            Directory.Delete(m_dir, true);
        }
    }

    /// <summary>
    /// xUnit collection fixture, so all classes in the collection share one CStubServer. Together
    /// with the disabled parallelization, this keeps the process-wide proxy and environment changes
    /// from overlapping between tests.
    /// </summary>
    [CollectionDefinition("stubs")]
    public class CStubCollection : ICollectionFixture<CStubServer> {
    }

    /// <summary>
    /// The program as Program.Main runs it: a CMainForm in Application.Run on an STA thread.
    /// </summary>
    public class CApp : IDisposable {
        #region Variables
        public CMainForm m_form;
        private readonly Thread m_thread;
        #endregion

        public CApp() {
            var shown = new ManualResetEventSlim();
            // The form is created on the thread that runs its message loop, so every later call to
            // it must be marshalled there with Invoke or BeginInvoke.
            m_thread = new Thread(() => {
                m_form = new CMainForm();
                m_form.Shown += (s, e) => shown.Set();
                Application.Run(m_form);
            });
            // WinForms needs a single-threaded apartment for its UI thread; a background thread
            // cannot keep the test process alive if its loop hangs.
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.IsBackground = true;
            m_thread.Start();
            // Waiting for Shown also ensures that m_form has been assigned before any test reads
            // it.
            Assert.True(shown.Wait(20000), "the main window did not open");
        }

        /// <summary>
        /// The update check appends the version to the title when it is done.
        /// </summary>
        public void WaitUpdateCheck() {
            // Polls for up to the default 10 s; on failure the message shows the title as it
            // stands.
            Assert.True(Until(() => m_form.Text.EndsWith(" 1.0.0.0")), m_form.Text);
        }

        public T Get<T>(string field) {
            // Reads a private instance field by name, from whichever thread calls it; a misspelt
            // name makes GetField return null and GetValue throw NullReferenceException.
            return (T)typeof(CMainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_form);
        }

        public void Do(Action action) {
            // Posts the action to the UI thread and waits at most 10 s. An action that opens a
            // modal dialog would hold this wait, so tests post such clicks with BeginInvoke
            // themselves.
            IAsyncResult done = m_form.BeginInvoke(action);
            Assert.True(done.AsyncWaitHandle.WaitOne(10000), "the window does not answer");
            m_form.EndInvoke(done);
        }

        public void Click(string button) {
            Do(() => Get<Button>(button).PerformClick());
        }

        public bool Ended() {
            // True only if the message loop ended within 10 s; a false result therefore costs the
            // full wait.
            return m_thread.Join(10000);
        }

        public void Dispose() {
            if (m_thread.IsAlive) {
                // Posted without waiting, because ending shows the About box modally; that box is
                // then found and closed so the loop can end.
                m_form.BeginInvoke(new MethodInvoker(m_form.ExitApp));
                Close(WaitForm(f => f is CAboutBox));
                Ended();
            }
        }

        /// <summary>
        /// Checks the condition at least once, then every 50 ms, and gives up once more than ms
        /// have passed; with ms = 2000 that is about 40 checks.
        /// </summary>
        public static bool Until(Func<bool> condition, int ms = 10000) {
            var watch = Stopwatch.StartNew();
            while (!condition()) {
                if (watch.ElapsedMilliseconds > ms)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Waits for a dialog, a message box or the About box, that another thread shows.
        /// </summary>
        public static Form WaitForm(Func<Form, bool> match) {
            Form form = null;
            // ToArray takes a snapshot, because other threads may open or close forms while the
            // list is read.
            Until(() => (form = Application.OpenForms.Cast<Form>().ToArray()
                                    .FirstOrDefault(f => f.Visible && match(f))) != null);
            Assert.NotNull(form);
            return form;
        }

        public static string MessageOf(Form messageBox) {
            // Reads a private field named msgbox_text from the runtime's message-box form; forms
            // without that field fail here.
            return (string)messageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)
                                     .GetValue(messageBox);
        }

        /// <summary>
        /// The thread whose message loop runs a window.
        /// </summary>
        public static object ThreadOf(Control window) {
            // Invoke runs the delegate on the thread that owns the window and hands back that
            // thread, so Assert.Same can compare two windows' threads.
            return window.Invoke(new Func<Thread>(() => Thread.CurrentThread));
        }

        public static void Close(Form dialog) {
            // Posted to the dialog's own thread without waiting; closing a modal dialog there
            // returns from its ShowDialog or MessageBox.Show call.
            dialog.BeginInvoke(new MethodInvoker(dialog.Close));
        }
    }
}
