/*
 * Exposes a COM-visible control whose Language property is backed by a static field, so every
 * instance reads and writes one process-wide value, which is null until first set.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ixdalin.VideoEngine.VSDKControls
{
    [ProgId("Ixdalin.VideoEngine.VSDKControls.GlobalSettings"),
    ComVisible(true),
    Guid("31917E37-C3D5-4B60-B188-8CB836855BE6"),
    ComSourceInterfaces(typeof(IGlobalSettings))]    
    public class GlobalSettings : Control
    {        
        static private string gsLanguage = null;

        public string Language
        {
            get { return GlobalSettings.gsLanguage; }
            set { GlobalSettings.gsLanguage = value; }
        }
    }
}
