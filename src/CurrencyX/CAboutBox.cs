using System.Reflection;
using System.Windows.Forms;

namespace CurrencyX {
    public partial class CAboutBox : Form {
        #region Constructor & Initialize
        public CAboutBox(CMainForm frmMain) {
            InitializeComponent();

            Icon = frmMain.Icon;
            Text = "About " + Application.ProductName;
            m_lblProduct.Text = Application.ProductName;
            m_lblVersion.Text = "Version " + Application.ProductVersion;
            // The assembly must carry an AssemblyCopyrightAttribute, or the lookup returns null
            // and this line throws.
            m_lblCopyright.Text = ((AssemblyCopyrightAttribute)Assembly.GetExecutingAssembly()
                .GetCustomAttribute(typeof(AssemblyCopyrightAttribute))).Copyright;
        }
        #endregion
    }
}
