using System.Drawing;
using System.Resources;

namespace CurrencyX.Properties {
    /// <summary>
    /// The images of Properties/Resources.resx.
    /// </summary>
    internal static class Resources {
        #region Variables
        private static readonly ResourceManager m_resourceManager =
            new ResourceManager("CurrencyX.Properties.Resources", typeof(Resources).Assembly);
        #endregion

        #region Images
        internal static Bitmap exit {
            get {
                return (Bitmap)m_resourceManager.GetObject("exit");
            }
        }

        internal static Bitmap exchange {
            get {
                return (Bitmap)m_resourceManager.GetObject("exchange");
            }
        }

        internal static Bitmap ok {
            get {
                return (Bitmap)m_resourceManager.GetObject("ok");
            }
        }
        #endregion
    }
}
