/*
 * Serves the four toolbar images from the embedded resource set FP_Server.Properties.Resources;
 * each getter asks the one shared ResourceManager by name on every read, so a name missing from
 * the resources gives a null Bitmap.
 */
using System.Drawing;
using System.Resources;

namespace FP_Server.Properties {
    /// <summary>
    /// The images of Resources.resx.
    /// </summary>
    internal static class Resources {
        private static readonly ResourceManager rm = new ResourceManager("FP_Server.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap PlayHS {
            get { return (Bitmap)rm.GetObject("PlayHS"); }
        }

        internal static Bitmap PauseHS {
            get { return (Bitmap)rm.GetObject("PauseHS"); }
        }

        internal static Bitmap openfolderHS {
            get { return (Bitmap)rm.GetObject("openfolderHS"); }
        }

        internal static Bitmap Help {
            get { return (Bitmap)rm.GetObject("Help"); }
        }
    }
}
