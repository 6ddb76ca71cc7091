/*
 * Keeps process-wide registries, in static dictionaries that the static constructor creates once:
 * camera controller settings, OSD configurations per device, and OSD configurations per camera.
 * Settings are keyed by UniqueID@CameraKey, device OSD entries by IP, and camera OSD entries by
 * CameraKey. Add methods throw when the key already exists and Update methods throw when it is
 * missing, so callers check with ContainsCameraControllerSetting, or with a Get that returns null,
 * before choosing one. Updates copy values into the stored object instead of replacing it, so
 * references already handed out see the change.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.VideoEngine.VSDKControls
{
    internal static class CameraControllerPool
    {
        private static Dictionary<string, CameraControllerSetting> _settings;
        private static Dictionary<string, DeviceOSDConfiguration> _deviceOSDConfigurations;
        private static Dictionary<string, CameraOSDConfiguration> _cameraOSDConfigurations;

        static CameraControllerPool()
        {
            _settings = new Dictionary<string, CameraControllerSetting>();
            _deviceOSDConfigurations = new Dictionary<string, DeviceOSDConfiguration>();
            _cameraOSDConfigurations = new Dictionary<string, CameraOSDConfiguration>();
        }    

        /// <summary>
        /// Returns the largest lease time among settings for sCameraKey, skipping the one whose
        /// UniqueID is sExcludeUniqueID. It starts from 0, so with no other settings, or only
        /// non-positive leases, the result is 0. For example, leases u1=30 and u2=60 on cam1 with
        /// u2 excluded give 30.
        /// </summary>
        internal static int GetMaxLeaseTime(string sCameraKey, string sExcludeUniqueID)
        {            
            int retVal = 0;

            foreach (CameraControllerSetting setting in _settings.Values)
            {
                if (setting.CameraKey == sCameraKey && setting.UniqueID != sExcludeUniqueID)
                {
                    if (setting.LeaseTime > retVal)
                    {
                        retVal = setting.LeaseTime;
                    }
                }
            }

            return retVal;
        }

        internal static bool ContainsCameraControllerSetting(CameraControllerSetting setting)
        {
            string sKey = GetPoolKey(setting);
            return _settings.ContainsKey(sKey);
        }

        internal static void AddCameraControllerSetting(CameraControllerSetting setting)
        {
            string sKey = GetPoolKey(setting);
            if (_settings.ContainsKey(sKey))
            {
                throw new Exception("This camera controller setting is already in the pool.");
            }
            else
            {
                _settings.Add(sKey, setting);
            }
        }

        internal static void UpdateCameraControllerSetting(CameraControllerSetting setting)
        {            
            string sKey = GetPoolKey(setting);
            if (!_settings.ContainsKey(sKey))
            {
                throw new Exception("This camera controller setting is not in the pool.");
            }
            else
            {
                // Only the stored setting's lease time changes; its key and identity stay as they
                // were.
                _settings[sKey].Update(setting);
            }
        }

        /// <summary>
        /// Returns false when no setting with that key exists, instead of throwing.
        /// </summary>
        internal static bool RemoveCameraControllerSetting(CameraControllerSetting setting)
        {
            string sKey = GetPoolKey(setting);
            return _settings.Remove(sKey);
        }

        /// <summary>
        /// Returns null for an IP that has no entry.
        /// </summary>
        internal static DeviceOSDConfiguration GetDeviceOSDConfiguration(string sIP)
        {
            if (_deviceOSDConfigurations.ContainsKey(sIP))
            {
                return _deviceOSDConfigurations[sIP];
            }
            else
            {
                return null;
            }
        }

        internal static void AddDeviceOSDConfiguration(DeviceOSDConfiguration configuration)
        {
            if (_deviceOSDConfigurations.ContainsKey(configuration.IP))
            {
                throw new Exception("This device OSD configuration is already in the pool.");
            }
            else
            {
                _deviceOSDConfigurations.Add(configuration.IP, configuration);
            }
        }
        
        internal static void UpdateDeviceOSDConfiguration(DeviceOSDConfiguration configuration)
        {
            if (!_deviceOSDConfigurations.ContainsKey(configuration.IP))
            {
                throw new Exception("This device OSD configuration is not in the pool.");
            }
            else
            {
                _deviceOSDConfigurations[configuration.IP].Update(configuration);
            }
        }

        /// <summary>
        /// Returns null for a camera key that has no entry.
        /// </summary>
        internal static CameraOSDConfiguration GetCameraOSDConfiguration(string sCameraKey)
        {
            if (_cameraOSDConfigurations.ContainsKey(sCameraKey))
            {
                return _cameraOSDConfigurations[sCameraKey];
            }
            else
            {
                return null;
            }
        }

        internal static void AddCameraOSDConfiguration(CameraOSDConfiguration configuration)
        {
            if (_cameraOSDConfigurations.ContainsKey(configuration.CameraKey))
            {
                throw new Exception("This camera OSD configuration is already in the pool.");
            }
            else
            {
                _cameraOSDConfigurations.Add(configuration.CameraKey, configuration);
            }
        }
        
        internal static void UpdateCameraOSDConfiguration(CameraOSDConfiguration configuration)
        {
            if (!_cameraOSDConfigurations.ContainsKey(configuration.CameraKey))
            {
                throw new Exception("This camera OSD configuration is not in the pool.");
            }
            else
            {
                _cameraOSDConfigurations[configuration.CameraKey].Update(configuration);
            }
        }

        /// <summary>
        /// Builds the composite key; UniqueID u1 and CameraKey cam1 give u1@cam1, so one camera can
        /// hold several settings, one per UniqueID.
        /// </summary>
        private static string GetPoolKey(CameraControllerSetting setting)
        {
            return String.Format("{0}@{1}", setting.UniqueID, setting.CameraKey);
        }
    }
}
