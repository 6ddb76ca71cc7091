/*
 * Holds one controller's claim on a camera: an identity of CameraKey and UniqueID, fixed at
 * construction, and a lease time that may change. The lease starts at 0 unless one is given.
 * Update copies only the lease from a setting with the same identity and throws ArgumentException
 * for any other, which lets CameraControllerPool refresh a stored entry in place.
 */
using System;

namespace Ixdalin.VideoEngine.VSDKControls
{
    class CameraControllerSetting
    {
        private string _sCameraKey;
        private string _sUniqueID;
        private int _iLeaseTime;

        internal CameraControllerSetting(string sCameraKey, string sUniqueID)
        {
            _sCameraKey = sCameraKey;
            _sUniqueID = sUniqueID;
            _iLeaseTime = 0;
        }

        internal CameraControllerSetting(string sCameraKey, string sUniqueID, int iLeaseTime) : this(sCameraKey, sUniqueID)
        {            
            _iLeaseTime = iLeaseTime;
        }

        internal string CameraKey
        {
            get
            {
                return _sCameraKey;
            }
        }

        internal string UniqueID
        {
            get
            {
                return _sUniqueID;
            }
        }

        internal int LeaseTime
        {
            get
            {
                return _iLeaseTime;
            }
            set
            {
                _iLeaseTime = value;
            }
        }

        internal void Update(CameraControllerSetting setting)
        {
            if (setting.CameraKey != _sCameraKey || setting.UniqueID != _sUniqueID)
            {
                throw new ArgumentException("CameraControllerSetting object may be updated only by an object with the same invariant attributes.", "setting");
            }

            _iLeaseTime = setting.LeaseTime;
        }
    }
}
