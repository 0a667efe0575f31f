/*
 * Behaviour tests that start CurrencyX through CApp and drive its private controls on the UI
 * thread. They check results against the rates in the shared rates file. Each test opens a fresh
 * window, and most first wait for the update check to add the version to the title, so nothing is
 * still loading. Tests that edit the rate or version-info files, or the default proxy, put the
 * original back in a finally block. Later tests share these through the fixture, so a failed
 * assertion must not leave them changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CurrencyX.Tests {
    /// <summary>
    /// What CurrencyX does, run through CMainForm and CAppUpdate as Program.Main starts them,
    /// against the stand-in server (stubs/rates.txt: EUR 1.085, GBP 1.27, AUD 0.66 USD per unit;
    /// JPY 150.25, CHF 0.88, CAD 1.36, HKD 7.81, USDCNY 7.25 units per USD).
    /// </summary>
    [Collection("stubs")]
    public class CMainFormTests {
        #region Variables
        private readonly CStubServer m_stubs;
        #endregion

        public CMainFormTests(CStubServer stubs) {
            m_stubs = stubs;
        }

        #region Helpers
        /// <summary>
        /// All four steps run in one UI-thread call, so no refresh can interleave between choosing
        /// the currencies, setting the amount and clicking.
        /// </summary>
        private void _Convert(CApp app, string curBase, string curTarget, decimal amount) {
            app.Do(() => {
                app.Get<ComboBox>("m_cmbBase").SelectedItem = curBase;
                app.Get<ComboBox>("m_cmbTarget").SelectedItem = curTarget;
                app.Get<NumericUpDown>("m_numAmount").Value = amount;
                app.Get<Button>("m_btnSend").PerformClick();
            });
        }

        private string _Value(CApp app) {
            return app.Get<Label>("m_lblValue").Text;
        }

        private void _SetRate(string symbol, string price) {
            // Only a line that starts with "symbol=" is rewritten: "USDCNY" changes
            // "USDCNY=7.2500" but no other symbol; all other lines are written back unchanged.
            File.WriteAllLines(m_stubs.m_rates, File.ReadAllLines(m_stubs.m_rates)
                .Select(l => l.StartsWith(symbol + "=") ? symbol + "=" + price : l));
        }
        #endregion

        [Fact]
        public void Start_ListsNineCurrenciesFromEurToCnyAndAddsTheVersion() {
            using (var app = new CApp()) {
                app.WaitUpdateCheck();
                // The expected order, which both combo boxes must show in full; the image list
                // must hold one image per entry, nine in all.
                var names = new[] { "US", "EUR", "GBP", "AUD", "JPY", "CHF", "CAD", "HKD", "CNY" };
                Assert.Equal(names, app.Get<ComboBox>("m_cmbBase").Items.Cast<string>());
                Assert.Equal(names, app.Get<ComboBox>("m_cmbTarget").Items.Cast<string>());
                Assert.Equal(names.Length, app.Get<ImageList>("m_imageList").Images.Count);
                Assert.Equal("EUR", app.Get<ComboBox>("m_cmbBase").Text);
                Assert.Equal("CNY", app.Get<ComboBox>("m_cmbTarget").Text);
                Assert.Equal(1, app.Get<NumericUpDown>("m_numAmount").Value);
                // The version-info names this version: no "Update" message.
                Assert.False(CApp.Until(() => Application.OpenForms.Count > 1, 1500));
            }
        }

        [Fact]
        public void Convert_ShowsAmountTimesTargetOverBase() {
            using (var app = new CApp()) {
                app.WaitUpdateCheck();
                app.Click("m_btnSend");
                // Defaults EUR to CNY with amount 1: 1.085 USD per EUR × 7.25 CNY per USD ≈
                // 7.86625, shown as 7.86624997. The tray icon text repeats it as
                // base<--->target=amount:value.
                Assert.Equal("7.86624997", _Value(app));
                Assert.Equal("EUR<--->CNY=1:7.86624997", app.m_form.Notify.Text);

                _Convert(app, "GBP", "JPY", 100);
                // 100 GBP: 1.27 × 150.25 = 190.8175 JPY per GBP, × 100 ≈ 19081.75, shown as
                // 19081.7501164.
                Assert.Equal("19081.7501164", _Value(app));
                Assert.Equal("GBP<--->JPY=100:19081.7501164", app.m_form.Notify.Text);
            }
        }

        [Fact]
        public void Convert_QuoteRules() {
            using (var app = new CApp()) {
                app.WaitUpdateCheck();
                // US counts as 1; its empty quote is never read.
                _Convert(app, "US", "JPY", 1);
                Assert.Equal("150.25", _Value(app));
                // AUD is quoted in USD per unit and inverted, also as the target.
                _Convert(app, "CHF", "AUD", 1);
                // 1 CHF = 1 / 0.88 ≈ 1.13636 USD, and 1 USD = 1 / 0.66 ≈ 1.51515 AUD, so 1 CHF ≈
                // 1.72176 AUD.
                Assert.Equal("1.72176309", _Value(app));
                // CNY is asked for as USDCNY.
                _Convert(app, "CNY", "US", 1);
                // 1 / 7.25 ≈ 0.13793 USD per CNY; the request lists USDCNY for CNY and US for US,
                // in base-then-target order.
                Assert.Equal("0.13793103", _Value(app));
                Assert.True(m_stubs.Asked("USDCNY,US"));
            }
        }

        [Fact]
        public void SameCurrency_ResetsTheValueAndAsksNothing() {
            using (var app = new CApp()) {
                app.WaitUpdateCheck();
                // A real conversion comes first, so the dashes check that the same-currency case
                // clears an earlier value rather than just leaving the initial text.
                app.Click("m_btnSend");
                _Convert(app, "HKD", "HKD", 1);
                Assert.Equal("-----------------", _Value(app));
                Assert.False(m_stubs.Asked("HKD,HKD"));
            }
        }

        [Fact]
        public void Swap_ExchangesBaseAndTarget() {
            using (var app = new CApp()) {
                app.WaitUpdateCheck();
                _Convert(app, "CAD", "HKD", 1);
                app.Click("m_btnChange");
                Assert.Equal("HKD", app.Get<ComboBox>("m_cmbBase").Text);
                Assert.Equal("CAD", app.Get<ComboBox>("m_cmbTarget").Text);
                app.Click("m_btnSend");
                Assert.True(m_stubs.Asked("HKD,CAD"));
                // After the swap the request lists the new base first: 1 HKD = 1 / 7.81 USD, ×
                // 1.36 CAD ≈ 0.17414.
                Assert.Equal("0.17413572", _Value(app));
            }
        }

        [Fact]
        public void Refresh_FollowsANewRateWithoutAClick() {
            using (var app = new CApp()) {
                app.WaitUpdateCheck();
                app.Click("m_btnSend");
                try {
                    _SetRate("USDCNY", "7.1000");
                    // The rate changes only in the file, with no further click; the 6 s limit
                    // bounds how soon the periodic refresh must show 1.085 × 7.1 ≈ 7.7035, as
                    // 7.70349997.
                    Assert.True(CApp.Until(() => _Value(app) == "7.70349997", 6000), _Value(app));
                }
                finally {
                    _SetRate("USDCNY", "7.2500");
                }
            }
        }

        [Fact]
        public void Error_UnusableQuoteShowsAMessageAndGoesOn() {
            using (var app = new CApp()) {
                app.WaitUpdateCheck();
                Form error;
                try {
                    _SetRate("USDCNY", "n/a");
                    // Posted rather than run through Do, because the click opens a modal error box
                    // and Do would wait on it.
                    app.m_form.BeginInvoke(new MethodInvoker(() => app.Get<Button>("m_btnSend").PerformClick()));
                    error = CApp.WaitForm(f => f.Text == "Error");
                }
                finally {
                    // The rate is restored before the remaining checks, so the next click gets a
                    // usable quote again.
                    _SetRate("USDCNY", "7.2500");
                }
                Assert.NotEmpty(CApp.MessageOf(error));
                CApp.Close(error);
                Assert.True(CApp.Until(() => !error.Visible));
                app.Click("m_btnSend");
                // After the error the window still converts normally with the restored rate.
                Assert.Equal("7.86624997", _Value(app));

                // The quote service is down: the window comes back usable, and the refresh waits
                // while the message is open (here longer than one period).
                WebRequest.DefaultWebProxy = m_stubs.ClosedProxy();
                try {
                    app.m_form.BeginInvoke(new MethodInvoker(() => app.Get<Button>("m_btnSend").PerformClick()));
                    error = CApp.WaitForm(f => f.Text == "Error");
                    // Stays open for 4.5 s, which the comment above counts as longer than one
                    // refresh period; any refresh that did not wait would show a second error.
                    Thread.Sleep(4500);
                    CApp.Close(error);
                    Assert.True(CApp.Until(() => !error.Visible));
                    // Within 2 s of closing the box, no new visible Error form may appear.
                    Assert.False(CApp.Until(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Text == "Error"), 2000));
                    // Checked on the UI thread: the window must be enabled again, with the normal
                    // cursor, after the failure.
                    app.Do(() => Assert.True(app.m_form.Enabled && app.m_form.Cursor == Cursors.Default));
                }
                finally {
                    WebRequest.DefaultWebProxy = m_stubs.m_proxy;
                }
            }
        }

        [Fact]
        public void HideToTray_CloseHidesAndDoubleClickShows() {
            using (var app = new CApp()) {
                app.WaitUpdateCheck();
                // Ending the session is not held back.
                var shutdown = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
                app.Do(() => typeof(CMainForm).GetMethod("OnFormClosing", BindingFlags.NonPublic | BindingFlags.Instance)
                                              .Invoke(app.m_form, new object[] { shutdown }));
                Assert.False(shutdown.Cancel);
                // An ordinary Close only hides the window; Ended then waits its full 10 s to show
                // that the message loop is still running.
                app.Do(() => app.m_form.Close());
                Assert.False(app.m_form.Visible);
                Assert.False(app.Ended());
                // Raises the tray icon's protected double-click handler by reflection, as a real
                // double-click would, and expects the window to show again.
                app.Do(() => typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                                                .Invoke(app.m_form.Notify, new object[] { EventArgs.Empty }));
                Assert.True(app.m_form.Visible);
            }
        }

        [Fact]
        public void Exit_ButtonAndTrayMenuShowTheAboutBoxThenEnd() {
            // Runs the same check twice, once through the Exit button and once through the first
            // item of the tray icon's menu.
            foreach (var exit in new Action<CApp>[] {
                        app => app.Get<Button>("m_btnExit").PerformClick(),
                        app => app.m_form.Notify.ContextMenuStrip.Items[0].PerformClick() }) {
                using (var app = new CApp()) {
                    app.WaitUpdateCheck();
                    // Posted, because both exits open the About box modally on the UI thread.
                    app.m_form.BeginInvoke(new MethodInvoker(() => exit(app)));
                    Form about = CApp.WaitForm(f => f is CAboutBox);
                    // The main window stays visible while the About box is open; the loop ends
                    // only after that box closes.
                    Assert.True(app.m_form.Visible);
                    CApp.Close(about);
                    Assert.True(app.Ended());
                }
            }
        }

        [Fact]
        public void Update_NewerVersionOpensTheBrowserAndEnds() {
            string same = File.ReadAllText(m_stubs.m_versionInfo);
            File.WriteAllText(m_stubs.m_versionInfo, "version=1.1.0.0<br>location=http://updates.example/CurrencyX 1.1/setup-1.1.exe<br>"
                                                     + "description=Faster quotes<br>");
            try {
                using (var app = new CApp()) {
                    Form update = CApp.WaitForm(f => f.Text == "Update");
                    Assert.Contains("Faster quotes", CApp.MessageOf(update));
                    // The message must be shown on the main form's UI thread, not on the thread
                    // that ran the check.
                    Assert.Same(CApp.ThreadOf(app.m_form), CApp.ThreadOf(update));
                    CApp.Close(update);
                    CApp.Close(CApp.WaitForm(f => f is CAboutBox));
                    Assert.True(app.Ended());
                    // The whole location, space included, must appear as one line of the browser
                    // log after the program has ended.
                    Assert.Contains("http://updates.example/CurrencyX 1.1/setup-1.1.exe", File.ReadAllLines(m_stubs.m_browserLog));
                }
            }
            finally {
                File.WriteAllText(m_stubs.m_versionInfo, same);
            }
        }

        [Fact]
        public void Update_FailedVersionInfoChangesNothing() {
            string same = File.ReadAllText(m_stubs.m_versionInfo);
            // Without the file the server cannot serve the version info, so the update check
            // fails.
            File.Delete(m_stubs.m_versionInfo);
            // The program's own process: a failure there would end it.
            var psi = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CurrencyX.exe"));
            psi.UseShellExecute = false;
            // The child process does not share this process's default proxy, so the local server's
            // address is passed through the http_proxy variable.
            psi.EnvironmentVariables["http_proxy"] = m_stubs.m_proxy.Address.ToString();
            try {
                using (var program = Process.Start(psi)) {
                    // Still running after 3 s counts as surviving the failed check; the process is
                    // then killed.
                    Assert.False(program.WaitForExit(3000));
                    program.Kill();
                }
            }
            finally {
                File.WriteAllText(m_stubs.m_versionInfo, same);
            }
        }

        [Fact]
        public void Update_FailedConnectivityCheckShowsWhyAndEnds() {
            WebRequest.DefaultWebProxy = m_stubs.ClosedProxy();
            try {
                using (var app = new CApp()) {
                    // The connectivity message box is the first message-box form whose title is
                    // not "Error"; its text must include the ConnectFailure status.
                    Form message = CApp.WaitForm(f => f.GetType().Name == "MessageBoxForm" && f.Text != "Error");
                    Assert.Contains("ConnectFailure", CApp.MessageOf(message));
                    Assert.Same(CApp.ThreadOf(app.m_form), CApp.ThreadOf(message));
                    CApp.Close(message);
                    CApp.Close(CApp.WaitForm(f => f is CAboutBox));
                    Assert.True(app.Ended());
                    // Even after the failed check and the end of the loop, the title must still
                    // end with the version.
                    app.WaitUpdateCheck();
                }
            }
            finally {
                WebRequest.DefaultWebProxy = m_stubs.m_proxy;
            }
        }
    }
}
