/*
 * Holds OSD data for one camera: a fixed CameraKey, a second camera name that is null until set,
 * and a Changed flag that defaults to false. Update copies the name and the flag from another
 * configuration with the same CameraKey and throws ArgumentException for any other key. This lets
 * CameraControllerPool refresh its stored object in place while the key stays stable.
 */
using System;

namespace Ixdalin.VideoEngine.VSDKControls
{
    class CameraOSDConfiguration
    {
        private string _sCameraKey;
        private string _sCameraName2;
        private bool _bChanged;

        internal CameraOSDConfiguration(string sCameraKey)
        {
            _sCameraKey = sCameraKey;
            _sCameraName2 = null;
            _bChanged = false;
        }

        /// <summary>
        /// Sets the name and the flag together; passing a null name leaves it unset, as with the
        /// key-only constructor.
        /// </summary>
        internal CameraOSDConfiguration(string sCameraKey, string sCameraName2, bool bChanged) : this(sCameraKey)
        {
            _sCameraName2 = sCameraName2;
            _bChanged = bChanged;
        }

        internal string CameraKey
        {
            get
            {
                return _sCameraKey;
            }
        }

        internal string CameraName2
        {
            get
            {
                return _sCameraName2;
            }
            set
            {
                _sCameraName2 = value;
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

        internal void Update(CameraOSDConfiguration configuration)
        {
            if (configuration.CameraKey != _sCameraKey)
            {
                throw new ArgumentException("CameraOSDConfiguration object may be updated only by an object with the same invariant attributes.", "configuration");
            }

            _sCameraName2 = configuration.CameraName2;
            _bChanged = configuration.Changed;
        }
    }
}
