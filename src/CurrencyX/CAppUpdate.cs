/*
 * Checks for a newer release of the application and directs the user to it. The constructor first
 * makes a blocking test request. If that request fails, the error is shown on the main form's
 * thread and the app exits. It then starts an asynchronous request for a version-info page. When
 * the response arrives, `_OnResponse` reads the text into `Content` and runs three regex
 * extractors over it, which fill `Version`, `Location` and `Description`. If the remote version
 * text differs from the running assembly's version, the user sees a message and a browser is
 * launched on `Location`. A successful launch closes the main form through its exit handler.
 */
using System;
using System.Linq;
using System.Text;

using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace CurrencyX
{
    public class CAppUpdate
    {
        #region Version Info
        /// <summary>
        /// Get/Set the version symbols.
        /// </summary>
        public String Version { get; set; }
        /// <summary>
        /// Get/Set the remote word description.
        /// </summary>
        public String Description { get; set; }
        /// <summary>
        /// Get/Set the update location.
        /// </summary>
        public String Location { get; set; }
        /// <summary>
        /// Static, so it holds the version of the most recently constructed instance; it is set
        /// from `AssemblyVersion` in the constructor before any request starts.
        /// </summary>
        public static string c_currentVersion = null;
        #endregion
        #region Private
        /// <summary>
        /// Address of the page whose text must contain `version=`, `location=` and `description=`
        /// entries, each ending in `&lt;br&gt;`.
        /// </summary>
        private static readonly String m_updateInfoSiteAddress = "http://updates.example/View?id=version-info";
        /// <summary>
        /// Target for `Invoke` calls and exit handlers. `_OnResponse` runs on a thread-pool thread,
        /// so any UI work must go through this form.
        /// </summary>
        private CMainForm m_frmMain = null;
        /// <summary>
        /// Reused: it first holds the connectivity-test request, then it is overwritten with the
        /// version-info request.
        /// </summary>
        private WebRequest m_webRequest = null;
        /// <summary>
        /// Raw response text; the three `_Fetch` methods read it, so it must be set before they
        /// run.
        /// </summary>
        public String Content;
        #endregion
        #region Assembly Attributes
        /// <summary>
        /// Returns the title attribute when present and non-empty; otherwise falls back to the
        /// assembly's file name without extension, taken from `CodeBase`.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Returns an empty string when the attribute is absent. `AssemblyProduct`,
        /// `AssemblyCopyright` and `AssemblyCompany` follow the same rule.
        /// </summary>
        public string AssemblyDescription
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion
        /// <summary>
        /// The test connection runs synchronously on the calling thread before the asynchronous
        /// request. Any exception from creating or starting that request is swallowed, so
        /// construction never fails.
        /// </summary>
        public CAppUpdate(CMainForm frmMain)
        {
            c_currentVersion = AssemblyVersion;
            m_frmMain = frmMain;
            _TestConnect();
            try
            {
                m_webRequest = System.Net.WebRequest.Create(m_updateInfoSiteAddress);
                m_webRequest.BeginGetResponse(new AsyncCallback(_OnResponse), m_webRequest);
            }
            catch
            {                
            }
        }

        /// <summary>
        /// Process the fetched remote content.
        /// </summary>
        /// <param name="ar">The asynchronous result of the request.</param>
        protected void _OnResponse(IAsyncResult ar)
        {
            try
            {
                // The request object was passed as the async state in the constructor, so
                // `EndGetResponse` is called on that same request.
                WebRequest request = (WebRequest)ar.AsyncState;
                WebResponse response = request.EndGetResponse(ar);
                // The decoding depends on the UI culture: a culture name containing "zh" reads the
                // page as gb2312, and any other culture reads it as iso-8859-1.
                Encoding encoding = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.ToLower().Contains("zh") ? Encoding.GetEncoding("gb2312") : Encoding.GetEncoding("iso-8859-1");
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, encoding);
                Content = reader.ReadToEnd();
                stream.Close();
                StringBuilder remoteMessage = new StringBuilder();
                // Each extractor leaves its property unchanged when its pattern does not match, so
                // `Version` stays null if the page has no well-formed version entry.
                this._FetchVersion(remoteMessage);
                this._FetchLocation(remoteMessage);
                this._FetchDescription(remoteMessage);
                StringBuilder localMessage = new StringBuilder();
                localMessage.AppendLine(this.Description);
                localMessage.AppendLine();
                localMessage.Append(">");
                localMessage.AppendLine(c_currentVersion);
                if (Version != null && !c_currentVersion.Equals(Version))
                {
                    // The message box and browser launch must run on the form's UI thread, so they
                    // are marshalled there with `Invoke`.
                    m_frmMain.Invoke(new MethodInvoker(() =>
                    {
                        MessageBox.Show(m_frmMain, localMessage.ToString(), "Update", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        _OpenTheLocation();
                    }));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tries three browser executables in turn, passing the quoted `Location`. The first
        /// `Start` that does not throw triggers the main form's exit handler. If all three throw,
        /// the user gets a message and the app keeps running.
        /// </summary>
        private void _OpenTheLocation()
        {
            System.Diagnostics.Process pro = new System.Diagnostics.Process();
            try
            {
                pro.StartInfo.FileName = "chrome.exe";
                pro.StartInfo.Arguments = "\"" + this.Location + "\"";
                pro.Start();
                m_frmMain.m_mnuExit_Click(this, null);
            }
            catch
            {
                try
                {
                    pro.StartInfo.FileName = "firefox.exe";
                    pro.StartInfo.Arguments = "\"" + this.Location + "\"";
                    pro.Start();
                    m_frmMain.m_mnuExit_Click(this, null);
                }
                catch
                {
                    try
                    {
                        pro.StartInfo.FileName = "iexplore.exe";
                        pro.StartInfo.Arguments = "\"" + this.Location + "\"";
                        pro.Start();
                        m_frmMain.m_mnuExit_Click(this, null);
                    }
                    catch
                    {
                        // This point is reached only after all three launch attempts have thrown.
                        MessageBox.Show("No support browser.");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Match .Net type. [description encoding="utf-8"]<xxx></xxx>[/description]
        ///<description=***><br> -> Description
        /// </summary>
        /// <param name="remoteMessage"></param>
        private void _FetchDescription(StringBuilder remoteMessage)
        {
            // The lazy `(.+?)` stops at the first `<br>` after `description=`. Group 1 is the
            // whole `description=...` text and group 2 is only the value.
            string matchDescriptionPattern = @"(description=(.+?))<br>";
            Match match = Regex.Match(Content, matchDescriptionPattern, RegexOptions.IgnoreCase);
            if (!string.IsNullOrEmpty(match.Value))
            {
                remoteMessage.Append(match.Groups[1].ToString());
                Description = match.Groups[2].ToString();
            }
        }

        private void _FetchLocation(StringBuilder remoteMessage)
        {
            // Group 2 captures the URL with an optional http or https scheme, followed by host
            // labels, a 2–6 character suffix and an optional path. Group 1 adds the `location=`
            // prefix.
            string matchLocationPattern = @"(location=((https?:\/\/)?([\da-z\.-]+)\.([a-z\.]{2,6})([\/\w \.-]*)*\/?))<br>";
            Match match = Regex.Match(Content, matchLocationPattern, RegexOptions.IgnoreCase);
            if (!match.Value.Equals(string.Empty))
            {
                remoteMessage.Append(match.Groups[1].ToString());
                Location = match.Groups[2].ToString();
            }
        }

        private void _FetchVersion(StringBuilder remoteMessage)
        {
            //Match .Net type.[version encoding="utf-8"]<xxx></xxx>[/version]
            //<version=x.x.x.x><br>  -> version=x.x.x.x
            string matchVersionPattern = @"(version=(\d+\.\d+\.\d+\.\d+))<br>";
            Match match = Regex.Match(Content, matchVersionPattern, RegexOptions.IgnoreCase);
            if (!string.IsNullOrEmpty(match.Value))
            {
                remoteMessage.Append(match.Groups[1].ToString());
                Version = match.Groups[2].ToString();
            }
        }

        /// <summary>
        /// Blocks until a test request to a public address completes. Any exception is reported on
        /// the form's thread and then `ExitApp` is called.
        /// </summary>
        private void _TestConnect()
        {
            try
            {
                m_webRequest = System.Net.WebRequest.Create("http://www.google.com/ig/api?");
                m_webRequest.GetResponse().Close();
            }
            catch (Exception ex)
            {
                m_frmMain.Invoke(new MethodInvoker(() =>
                {
                    MessageBox.Show(m_frmMain, ex.Message, m_frmMain.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    m_frmMain.ExitApp();
                }));
            }
        }
    }
}
