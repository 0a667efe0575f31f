/*
 * Starts the application as a single instance. `Main` looks for another process with the same name
 * and a different id, also checking the executing assembly's path. If one is found, it restores
 * that process's main window and brings it to the foreground, and no new form is created.
 * Otherwise it sets up visual styles and runs `CMainForm` as the message loop.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;

namespace CurrencyX
{
    static class Program
    {
        #region External
        /// <summary>
        /// Window show-state codes passed to `ShowWindowAsync`; only `SW_SHOWNORMAL` is used here.
        /// </summary>
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_MAXIMIZE = 3;
        private const int SW_SHOWNOACTIVATE = 4;
        private const int SW_SHOWMINNOACTIVE = 7;
        private const int SW_MINIMIZE = 6;
        private const int SW_SHOWNA = 8;
        private const int SW_RESTORE = 9;
        private const int SW_SHOWDEFAULT = 10;

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// Restores the other instance's main window to its normal size and position, then asks for
        /// it to be made the foreground window.
        /// </summary>
        private static void _ActiveRunningInstance(Process instance)
        {
            ShowWindowAsync(instance.MainWindowHandle, SW_SHOWNORMAL);
            SetForegroundWindow(instance.MainWindowHandle);
        }

        static private Form m_runningForm = null;
        /// <summary>
        /// Returns the first other process with the same process name that passes the path check,
        /// or null. This getter runs a fresh process scan on every read.
        /// </summary>
        static private Process _RunningProcess
        {
            get 
            {
                Process currentProcess = Process.GetCurrentProcess();
                Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
                //Do we have the same process? 
                foreach (Process process in processes)
                {
                    // The assembly location is converted to backslash form before it is compared
                    // with a module file name, since `Location` may use forward slashes.
                    if (currentProcess.Id != process.Id &&
                        Assembly.GetExecutingAssembly().Location.
                        Replace("/", "\\").Equals(currentProcess.
                        MainModule.FileName))
                    {
                        return process;
                    }
                }
                return null;
            }
        }
        #endregion 
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The lookup runs before any UI setup, so a second launch does nothing but activate
            // the existing window.
            Process runningInstance = _RunningProcess;
            if (runningInstance == null)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                //Start a new processs
                CMainForm frmMain = new CMainForm();
                // Kept in a static field so the running form stays reachable from the `Program`
                // class.
                m_runningForm = frmMain;
                Application.Run(frmMain);
            }
            else
            {
                //The instance is running
                _ActiveRunningInstance(runningInstance);
            }
        }
    }
}
