/*
 * Holds OSD state for one device, keyed by its fixed IP. It records whether camera name display is
 * on, as a three-valued flag that starts as NotTested, plus a Changed flag. The boolean
 * constructor maps true and false directly, so NotTested comes only from the IP-only constructor
 * or the setter. Update copies both values from a configuration with the same IP and throws
 * ArgumentException otherwise.
 */
using System;

namespace Ixdalin.VideoEngine.VSDKControls
{
    class DeviceOSDConfiguration
    {
        private string _sIP;
        private TristateBoolean _bCameraNameOn;
        private bool _bChanged;

        internal DeviceOSDConfiguration(string sIP)
        {
            _sIP = sIP;
            _bCameraNameOn = TristateBoolean.NotTested;
            _bChanged = false;
        }

        internal DeviceOSDConfiguration(string sIP, bool bCameraNameOn, bool bChanged) : this(sIP)
        {
            _bCameraNameOn = bCameraNameOn ? TristateBoolean.True : TristateBoolean.False;
            _bChanged = bChanged;
        }

        internal string IP
        {
            get
            {
                return _sIP;
            }
        }

        internal TristateBoolean CameraNameOn
        {
            get
            {
                return _bCameraNameOn;
            }
            set
            {
                _bCameraNameOn = value;
            }
        }

        internal bool Changed
        {
            get
            {
                return _bChanged;
            }
            set
            {
                _bChanged = value;
            }
        }

        internal void Update(DeviceOSDConfiguration configuration)
        {
            if (configuration.IP != _sIP)
            {
                throw new ArgumentException("DeviceOSDConfiguration object may be updated only by an object with the same invariant attributes.", "configuration");
            }

            _bCameraNameOn = configuration.CameraNameOn;
            _bChanged = configuration.Changed;
        }
    }
}
