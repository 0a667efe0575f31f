/*
 * Converts an amount between two currencies using quotes fetched over HTTP, and keeps the app
 * alive in the system tray. The constructor builds the controls and starts a background thread
 * that appends the assembly version to the title. It then fills both combo boxes, creates the tray
 * icon and starts a 4-second timer. Each tick, and the send button, runs m_btnSend_Click: it
 * checks that the currencies differ, calls _Deal to download and parse both quotes and compute the
 * value, and shows a balloon only when the result differs from m_result. A user close only hides
 * the window; ExitApp sets m_willExit so that its own close goes through.
 */
using System;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Globalization;

namespace CurrencyX {
    public partial class CMainForm : Form {
        #region Variables
        /// <summary>
        /// Notify returns this field; _CreateTrayIcon later assigns the icon that is actually shown
        /// and used for balloons.
        /// </summary>
        private NotifyIcon m_trayIcon = new NotifyIcon();

        /// <summary>
        /// Decimal places kept when inverting quotes in _DealSpe and when rounding the converted
        /// amount.
        /// </summary>
        private const int m_round = 8;

        private System.Windows.Forms.Timer m_timer;
        /// <summary>
        /// Set by ExitApp before Application.Exit so OnFormClosing lets the close through instead
        /// of hiding the window.
        /// </summary>
        private bool m_willExit = false;

        #endregion

        #region Constructor & Initialize
        public CMainForm() {
            InitializeComponent();
            // The update thread hands its work to this window's thread: the window must exist.
            CreateHandle();

            _Update();

            _InitOthers();
        }

        /// <summary>
        /// Any exception here is shown in a message box and skips the remaining steps; for example,
        /// a failure in _CreateTrayIcon leaves no timer running.
        /// </summary>
        private void _InitOthers() {
            try {
                _InitBases();
                _InitTargets();

                _CreateTrayIcon();

                _CreateTimer();
            }
            catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error", 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Item order matches the key order of m_imageList, because cmb_DrawItem draws the image
        /// whose index equals the item index. The symbol "USDCNY" is shown as "CNY", and _Deal maps
        /// "CNY" back to it.
        /// </summary>
        private void _InputCmb(ComboBox cmb) {
            string[] currencies = new string[]{"US", "EUR", "GBP", 
                                        "AUD", "JPY", "CHF", 
                                        "CAD", "HKD", "USDCNY"};
            
            foreach (string currency in currencies) {
                if (currency.Equals("USDCNY")) {
                    cmb.Items.Add("CNY");
                }
                else {
                    cmb.Items.Add(currency);
                }
            }

            // Index 1 is "EUR". _InitTargets then moves the target combo to its last item.
            cmb.SelectedIndex = 1;
            // With OwnerDrawFixed, every item is painted by cmb_DrawItem with its image and
            // colours.
            cmb.DrawMode = DrawMode.OwnerDrawFixed;
            cmb.DropDownStyle = ComboBoxStyle.DropDownList;
            cmb.DrawItem += new DrawItemEventHandler(this.cmb_DrawItem);
        }

        private void _InitBases() {
            _InputCmb(m_cmbBase);
        }

        private void _InitTargets() {
            _InputCmb(m_cmbTarget);

            // The last item is "CNY", so the form starts with EUR as base and CNY as target.
            m_cmbTarget.SelectedIndex = m_cmbTarget.Items.Count - 1;
        }
        #endregion

        #region TrayIconRelated 
        /// <summary>
        /// When both combos show the same code, this warns through the tray balloon, blanks the
        /// result label and returns false, so the caller skips the download.
        /// </summary>
        private bool _TestBaseAndTargetNames() {
            if (m_cmbBase.Text.Equals(m_cmbTarget.Text)) {
                Notify.ShowBalloonTip(2000, Text, 
                    "The currencies are the same.", 
                        ToolTipIcon.Warning);
                m_lblValue.Text = "-----------------";

                return false;
            }

            return true;
        }

        /// <summary>
        /// The Exit item of the context menu calls ExitApp, and double-clicking the icon makes the
        /// hidden window visible again.
        /// </summary>
        private void _CreateTrayIcon() {
            m_trayIcon = new NotifyIcon();
            m_trayIcon.Icon = this.Icon;
            m_trayIcon.Visible = true;
            m_trayIcon.Text = "Hello :-)";
            m_trayIcon.BalloonTipTitle = Text;
            m_trayIcon.BalloonTipIcon = ToolTipIcon.Info;

            ContextMenuStrip cms = new ContextMenuStrip();
            ToolStripMenuItem tsmi = new ToolStripMenuItem();
            tsmi.Click += this.m_mnuExit_Click;
            tsmi.Text = "Exit";
            cms.Items.Add(tsmi);
            m_trayIcon.ContextMenuStrip = cms;
            m_trayIcon.DoubleClick += this._On_m_trayIconDoubleClick;
        }

        /// <summary>
        /// Re-enters itself on the UI thread if needed. The modal about box closes first;
        /// m_willExit must then be set before Application.Exit so OnFormClosing does not cancel the
        /// close.
        /// </summary>
        public void ExitApp() {
            if (InvokeRequired) {
                Invoke(new MethodInvoker(ExitApp));
                return;
            }
            CAboutBox about = new CAboutBox(this);
            about.ShowDialog(this);

            m_willExit = true;
            m_trayIcon.Visible = false;
            Application.Exit();
        }

        public void m_mnuExit_Click(object sender, EventArgs e) {
            this.ExitApp();
        }

        private void _On_m_trayIconDoubleClick(object sender, EventArgs e) {
            this.Visible = true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            // A user close hides the window, cancels the close and shows the last conversion in a
            // balloon. Other close reasons, or any close after ExitApp, proceed normally.
            if (!m_willExit && e.CloseReason == CloseReason.UserClosing) {
                Visible = false;
                e.Cancel = true;
                Notify.ShowBalloonTip(1000, this.Text, 
                            m_cmbBase.Text + "<--->" + 
                            m_cmbTarget.Text + "=" + 
                            m_numAmount.Value.ToString()
                            + ":" + m_lblValue.Text, ToolTipIcon.Info);
                base.OnFormClosing(e);
            }
            else
                base.OnFormClosing(e);
        }

        public NotifyIcon Notify {
            get {
                return m_trayIcon;
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so the handler can call m_btnSend_Click
        /// directly and touch controls. It passes null EventArgs, which that handler does not read.
        /// </summary>
        private void _CreateTimer() {
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Tick += (se, ev) => {
                            m_btnSend_Click(m_btnSend, null);
                };
            m_timer.Interval = 4000;
            m_timer.Start();
        }

        private WebRequest m_webRequest;
        /// <summary>
        /// Holds the result last announced by a balloon. It starts at 0, so the first non-zero
        /// conversion always shows one.
        /// </summary>
        private double m_result;
        private void m_btnSend_Click(object sender, EventArgs e) {
            try {
                if (!_TestBaseAndTargetNames())
                    return;
                
                double result = _Deal();

                // With a tick every 4 s, an unchanged result stays silent and only a change
                // triggers a balloon.
                if (m_result != result) {
                    Notify.ShowBalloonTip(2000, Text, 
                                m_cmbBase.Text + "<--->" + 
                                m_cmbTarget.Text + "=" + 
                                m_numAmount.Value.ToString()
                                 + ":" + m_lblValue.Text, ToolTipIcon.Info);

                    m_result = result;
                }
            }
            catch (Exception ex) {
                // The modal error box still pumps messages, so the timer is stopped to keep ticks
                // from stacking more boxes. It is restarted once the box is dismissed.
                m_timer.Stop();
                MessageBox.Show(this, ex.Message, "Error", 
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_timer.Start();
            }
        }

        private string m_urlReq = "http://hq.sinajs.cn/list=";
        /// <summary>
        /// The STA thread builds CAppUpdate and appends its AssemblyVersion to the title. If the
        /// handle exists the change is posted with BeginInvoke; otherwise Text is set directly on
        /// this thread.
        /// </summary>
        private void _Update() {
            var thd = new Thread((obj) => {
                var appUpdate = new CAppUpdate(this);
                MethodInvoker addVersion = () => {
                    Text += " " + appUpdate.AssemblyVersion;
                };
                if (IsHandleCreated)
                    BeginInvoke(addVersion);
                else
                    addVersion();
            });
            thd.SetApartmentState(ApartmentState.STA);
            thd.Start();
        }

        /// <summary>
        /// For GBP, EUR and AUD the parsed quote is inverted and rounded before use; other codes
        /// pass through. Example: a quote of 1.25 becomes 0.8.
        /// </summary>
        private double _DealSpe(string type, double val) {
            switch (type) {
                case "GBP": case "EUR": case "AUD":
                    return Math.Round(1 / val, m_round);
            }
            
            return val;
        }

        /// <summary>
        /// Maps CNY to USDCNY and requests both symbols in one URL. It picks each quote by symbol
        /// and uses rate 1 for "US". The result is rateTarget / rateBase * amount, rounded to
        /// m_round places. Example: rateBase 0.8, rateTarget 6.4 and amount 10 give 80.
        /// </summary>
        private double _Deal() {
            string curTypeBase = (m_cmbBase.Text.Equals("CNY")) ? "USDCNY" : 
                                                                m_cmbBase.Text;
            string curTypeTarget = (m_cmbTarget.Text.Equals("CNY")) ? "USDCNY" : 
                                                                    m_cmbTarget.Text;

            string sDoc = _GetDocument(m_urlReq + curTypeBase + "," + curTypeTarget);
            // The pattern starts at the symbol's own var line, so the two quotes in one response
            // are told apart by name. Groups[9] is the capture of the decimal-number group between
            // commas.
            string patternBase = "var hq_str_" + curTypeBase + "=\""
                            + @"(.)+,(.)+,(.)+,(.)+,(.)+,(.)+,(.)+,(.)+,(\d+(\.\d+){0,1})+,(.)+"
                            + "\";";

            string patternTarget = "var hq_str_" + curTypeTarget + "=\""
                                 + @"(.)+,(.)+,(.)+,(.)+,(.)+,(.)+,(.)+,(.)+,(\d+(\.\d+){0,1})+,(.)+"
                                    + "\";";

            Match matchBase = Regex.Match(sDoc, patternBase, RegexOptions.IgnoreCase),
                 matchTarget = Regex.Match(sDoc, patternTarget, RegexOptions.IgnoreCase);

            double rateBase = 0;
            if (m_cmbBase.Text.Equals("US")) {
                rateBase = 1;
            }
            else {
                // When no match is found, Groups[9].Value is empty and Double.Parse throws;
                // m_btnSend_Click catches this and shows the message.
                rateBase = _DealSpe(m_cmbBase.Text,
                        Double.Parse(matchBase.Groups[9].Value, CultureInfo.InvariantCulture));
            }

            double rateTarget = 0;
            if (m_cmbTarget.Text.Equals("US")) {
                rateTarget = 1;
            }
            else {
                rateTarget = _DealSpe(m_cmbTarget.Text,
                        Double.Parse(matchTarget.Groups[9].Value, CultureInfo.InvariantCulture));
            }    
            
            double result = Math.Round(
                rateTarget / rateBase *
                    (double)m_numAmount.Value, m_round);

            // The label and tray tooltip are updated before the caller compares with m_result, so
            // the balloon shows the new value.
            m_lblValue.Text = result.ToString();

            Notify.Text = m_cmbBase.Text + "<--->" + 
                            m_cmbTarget.Text + "=" + 
                            m_numAmount.Value.ToString()
                            + ":" + m_lblValue.Text;
            return result;
        }

        /// <summary>
        /// The form is disabled with a wait cursor only while the response is obtained; finally
        /// restores both even when GetResponse throws. The stream is returned open for _GetDocument
        /// to read and close.
        /// </summary>
        private Stream _GetWebStream(string url) {
            Cursor = Cursors.WaitCursor;
            Enabled = false;
            try {
                m_webRequest = WebRequest.Create(url);
                WebResponse webResponse = m_webRequest.GetResponse();
                Stream stream = webResponse.GetResponseStream();

                return stream;
            }
            finally {
                Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        private string _GetDocument(string url) {
            Stream stream = _GetWebStream(url);
            StreamReader streamReader = new StreamReader(stream);

            string htmlDoc = streamReader.ReadToEnd();
            // Closing the StreamReader also closes the response stream it wraps.
            streamReader.Close();
            return htmlDoc;
        }
        #endregion

        #region Event Handlers
        private void m_btnExit_Click(object sender, EventArgs e) {
            ExitApp();
        }

        /// <summary>
        /// Both combos hold the same items, so each code's index is found in the other combo and
        /// the selections swap.
        /// </summary>
        private void m_btnChange_Click(object sender, EventArgs e) {
            string curBase = m_cmbBase.Text;
            string curTarget = m_cmbTarget.Text;
            m_cmbBase.SelectedIndex = m_cmbBase.Items.IndexOf(curTarget);
            m_cmbTarget.SelectedIndex = m_cmbTarget.Items.IndexOf(curBase);
        }

        /// <summary>
        /// Draws the image at e.Index from m_imageList, then the code in bold Tahoma offset by the
        /// first image's width. The background is light blue when the state is exactly
        /// NoAccelerator|NoFocusRect and red in any other state. Nothing is drawn when e.Index is
        /// negative.
        /// </summary>
        private void cmb_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
            
            var rec = e.Bounds;
            var imageSize = m_imageList.Images[0].Size;
            if (e.Index >= 0) {
                var font = new Font("Tahoma", 10, FontStyle.Bold);
                string name = (string)((sender as ComboBox).Items[e.Index]);
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Near;
                if (e.State == (System.Windows.Forms.DrawItemState.NoAccelerator |
                                System.Windows.Forms.DrawItemState.NoFocusRect)) {
                    e.Graphics.FillRectangle(new SolidBrush(Color.LightBlue), rec);
                    m_imageList.Draw(e.Graphics, rec.Left, rec.Top, e.Index);
                    e.Graphics.DrawString(name, font, new SolidBrush(Color.Black),
                                          rec.Left + imageSize.Width, rec.Top);
                    e.DrawFocusRectangle();
                }
                else {
                        e.Graphics.FillRectangle(new SolidBrush(Color.Red), rec);
                        m_imageList.Draw(e.Graphics, rec.Left, rec.Top, e.Index);
                        e.Graphics.DrawString(name, font, new SolidBrush(Color.Black),
                                              rec.Left + imageSize.Width, rec.Top);
                        e.DrawFocusRectangle();
                }
            }
        }
        #endregion
    }
}
