using System;
using Ixdalin.VideoSDK.Device;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Ixdalin.VideoEngine.VSDKControls.Properties;

namespace Ixdalin.VideoEngine.VSDKControls
{
    #region MultiManager
    /// <summary>
    /// Process-wide holder. Each manager exists once and is created on the first access to any
    /// MultiManager member.
    /// </summary>
    internal static class MultiManager
    {
        #region Variables

        private static PermissionManager _permissions;
        private static SettingManager _settings;
        private static AccountManager _accounts;
        private static LicenseManager _licenses;

        #endregion

        #region Construction

        /// <summary>
        /// Static constructor.
        /// </summary>
        static MultiManager()
        {
            _permissions = new PermissionManager();
            _settings = new SettingManager();
            _accounts = new AccountManager();
            _licenses = new LicenseManager();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the permission manager.
        /// </summary>
        /// <value>The permission manager.</value>
        internal static PermissionManager Permissions
        {
            get { return _permissions; }
        }
        /// <summary>
        /// Gets the setting manager.
        /// </summary>
        /// <value>The setting manager.</value>
        internal static SettingManager Settings
        {
            get { return _settings; }
        }
        /// <summary>
        /// Gets the account manager.
        /// </summary>
        /// <value>The account manager.</value>
        internal static AccountManager Accounts
        {
            get { return _accounts; }
        }
        /// <summary>
        /// Gets the license manager.
        /// </summary>
        /// <value>The license manager.</value>
        internal static LicenseManager Licenses
        {
            get { return _licenses; }
        }
        #endregion
    }
    #endregion

    #region PermissionManager class
    internal class PermissionManager
    {
        #region Variables

        private Dictionary<Permission, bool> _permissions;

        #endregion

        #region Construction
        /// <summary>
        /// Creates the permission manager.
        /// </summary>
        internal PermissionManager()
        {
            // The capacity is only a starting size taken from the number of enum names. The
            // dictionary still grows if needed.
            _permissions = new Dictionary<Permission, bool>(Enum.GetNames(typeof(Permission)).Length);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Check whether the permission is granted.
        /// </summary>
        /// <param name="permission">The permission to check</param>
        /// <returns>True when the permission is granted; otherwise false.</returns>
        internal bool HasPermission(Permission permission)
        {
            // A permission that was never set counts as granted. Only an explicit SetPermission
            // with false denies it.
            return (_permissions.ContainsKey(permission) == false || _permissions[permission] == true);
        }
        /// <summary>
        /// Sets a permission to the granted state.
        /// </summary>
        /// <param name="permission">The permission to change</param>
        /// <param name="bGrant">True sets the permission to be granted; false to be not granted</param>
        internal void SetPermission(Permission permission, bool bGrant)
        {
            // Insert or overwrite, so setting the same permission twice keeps the last value.
            if (_permissions.ContainsKey(permission))
                _permissions[permission] = bGrant;
            else
                _permissions.Add(permission, bGrant);
        }

        #endregion
    }
    #endregion

    #region SettingManager class
    internal class SettingManager
    {
        #region Variables

        private Dictionary<Setting, string> _settings;

        #endregion

        #region Construction
        /// <summary>
        /// Creates the setting manager.
        /// </summary>
        internal SettingManager()
        {
            _settings = new Dictionary<Setting, string>(Enum.GetNames(typeof(Setting)).Length);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets a string for a certain setting.
        /// </summary>
        /// <param name="setting">The setting to get</param>
        /// <returns>The string; empty string if no string found</returns>
        internal string GetSetting(Setting setting)
        {
            // Unset settings read back as an empty string, but a null stored through SetSetting is
            // returned as null.
            if (_settings.ContainsKey(setting))
                return _settings[setting];

            return "";
        }
        /// <summary>
        /// Sets/Changes a string for a certain setting.
        /// </summary>
        /// <param name="setting">The setting to set</param>
        /// <param name="sValue">The string for the setting</param>
        internal void SetSetting(Setting setting, string sValue)
        {
            if (_settings.ContainsKey(setting))
                _settings[setting] = sValue;
            else
                _settings.Add(setting, sValue);
        }
        #endregion
    }
    #endregion

    #region AccountManager
    internal class AccountManager
    {
        #region Variables

        private Dictionary<Account, string> _accounts;

        #endregion

        #region Construction
        /// <summary>
        /// Creates the account manager.
        /// </summary>
        internal AccountManager()
        {
            _accounts = new Dictionary<Account, string>(Enum.GetNames(typeof(Account)).Length);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets a password string.
        /// </summary>
        /// <param name="user">The user to get the password for</param>
        /// <returns>The password string; empty string if no password found</returns>
        internal string GetPassword(Account user)
        {
            // Same rule as for settings: an unknown user gets an empty string, and a stored null
            // comes back as null.
            if (_accounts.ContainsKey(user))
                return _accounts[user];

            return "";
        }

        /// <summary>
        /// Sets/Changes a password.
        /// </summary>
        /// <param name="user">The user to set the password for</param>
        /// <param name="sPassword">The password for the user</param>
        internal void SetPassword(Account user, string sPassword)
        {
            if (_accounts.ContainsKey(user))
                _accounts[user] = sPassword;
            else
                _accounts.Add(user, sPassword);
        }
        #endregion
    }
    #endregion

    #region LicenseManager
    /// <summary>
    /// Online license check plus the two device-type lists that tell which license generation a
    /// device needs.
    /// </summary>
    internal class LicenseManager
    {
        #region Constants

        /// <summary>
        /// This pass phrase is required to crypt and decrypt  the calls from this manager.
        /// </summary>
        private const string csPassPhrase = "<license-pass-phrase>";

        #endregion

        #region Variables

        private string _sLicenseCheckerUrl;

        private List<DeviceTypeEnum> _deviceTypesOld;
        private List<DeviceTypeEnum> _deviceTypesNextGen;
        #endregion

        #region Events

        /// <summary>
        /// Raised at most once per CheckLicense call, either from the download completion or when
        /// starting the download fails.
        /// </summary>
        internal event LicenseCheckedEventHandler LicenseChecked;

        #endregion

        #region Construction
        /// <summary>
        /// Creates the license manager.
        /// </summary>
        internal LicenseManager()
        {
            _sLicenseCheckerUrl = null;

            // Order carries no meaning and repeated entries in either list are harmless, since the
            // lists are only queried with Contains.
            DeviceTypeEnum[] deviceTypesOld = new DeviceTypeEnum[]
            {	
                (DeviceTypeEnum)267,
                (DeviceTypeEnum)266,
                (DeviceTypeEnum)265,

                (DeviceTypeEnum)259,
                (DeviceTypeEnum)260,
                (DeviceTypeEnum)258,

                (DeviceTypeEnum)269,
                (DeviceTypeEnum)268,

                (DeviceTypeEnum)1,
                (DeviceTypeEnum)2,
                (DeviceTypeEnum)5,

                (DeviceTypeEnum)9,
                (DeviceTypeEnum)6,
                (DeviceTypeEnum)10,

                (DeviceTypeEnum)7,
                (DeviceTypeEnum)8,

                (DeviceTypeEnum)15,
                (DeviceTypeEnum)19,
                
                (DeviceTypeEnum)21,
                (DeviceTypeEnum)13,
                (DeviceTypeEnum)14,

                (DeviceTypeEnum)17,
                (DeviceTypeEnum)32,
                (DeviceTypeEnum)62,
                (DeviceTypeEnum)48
            };
            _deviceTypesOld = new List<DeviceTypeEnum>(deviceTypesOld);

            DeviceTypeEnum[] deviceTypesNextGen = new DeviceTypeEnum[]
            {	
                (DeviceTypeEnum)26,
                (DeviceTypeEnum)47,
                (DeviceTypeEnum)63,
                (DeviceTypeEnum)61,

                (DeviceTypeEnum)53,
                (DeviceTypeEnum)64,
                (DeviceTypeEnum)55,

                (DeviceTypeEnum)44,
                (DeviceTypeEnum)45,
                
                (DeviceTypeEnum)53,
                (DeviceTypeEnum)54,
                (DeviceTypeEnum)42,
                (DeviceTypeEnum)43,

                (DeviceTypeEnum)55,
                (DeviceTypeEnum)56,

                (DeviceTypeEnum)86,
                (DeviceTypeEnum)87,
                (DeviceTypeEnum)58,

                (DeviceTypeEnum)72,
                (DeviceTypeEnum)71,
                (DeviceTypeEnum)88,

                (DeviceTypeEnum)57,
                (DeviceTypeEnum)79,
                (DeviceTypeEnum)59,
                (DeviceTypeEnum)80,
                (DeviceTypeEnum)46,
                (DeviceTypeEnum)69,
                (DeviceTypeEnum)41,
                (DeviceTypeEnum)74,
                (DeviceTypeEnum)77,

                (DeviceTypeEnum)22,
                (DeviceTypeEnum)36,
                (DeviceTypeEnum)35,
                (DeviceTypeEnum)66,
                (DeviceTypeEnum)65,
                (DeviceTypeEnum)66,
                (DeviceTypeEnum)65,
                (DeviceTypeEnum)66,

                (DeviceTypeEnum)50,
                (DeviceTypeEnum)30,
                (DeviceTypeEnum)37,
                (DeviceTypeEnum)85,
                (DeviceTypeEnum)75,
                (DeviceTypeEnum)38,
                (DeviceTypeEnum)39,
                (DeviceTypeEnum)78,

                (DeviceTypeEnum)251
            };
            _deviceTypesNextGen = new List<DeviceTypeEnum>(deviceTypesNextGen);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets/Sets the web URL for the license checker web service.
        /// </summary>
        internal string LicenseCheckerUrl
        {
            get { return _sLicenseCheckerUrl; }
            set { _sLicenseCheckerUrl = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Performs the license check online.
        /// This call is an asynchronous call. Results must be evaluated in LicenseChecked event.
        /// </summary>
        internal void CheckLicense(string sChannelName, string sDeviceLocation, FeatureType featureType)
        {
            // Without a checker URL the call returns silently and LicenseChecked is never raised.
            if (_sLicenseCheckerUrl == null)
                return;

            // Remove stuff from Cam name to avoid any conflict with crypt and download library
            sChannelName = sChannelName.Substring(sChannelName.IndexOf('@') + 1);
            if (sChannelName.Contains("&"))
                sChannelName = sChannelName.Remove(sChannelName.IndexOf('&'));

            // RTSP has its own naming convention
            if (featureType == FeatureType.RTSP)
                sChannelName = "Camera (" + sDeviceLocation + ")";

            // generate random key
            byte[] randomBytes = new byte[4];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(randomBytes);
            // Maps the 32-bit random value into 100000..999998, so the key is always six digits. A
            // value of 0 gives 100000, 899998 gives 999998, and 899999 wraps back to 100000.
            int iRandom = 100000 + (int)(BitConverter.ToUInt32(randomBytes, 0) % 899999u);
            // This key goes into the encrypted request and must come back in the reply, which ties
            // an answer to this request.
            string sRandom = iRandom.ToString();

            // gen string
            string s = string.Format("ChannelName={0}&DeviceLocation={1}&random={2}", sChannelName, sDeviceLocation, sRandom);

            // crypt string
            string myCryptedString = TDES_Encryption.EncryptString(s, csPassPhrase);
            // '=', '/' and '+' carry meaning in a URL query ('+' is read as a space), so they are
            // swapped for '-', '_' and '*' before the string goes into the URL.
            myCryptedString = myCryptedString.Replace('=', '-').Replace('/', '_').Replace('+', '*');

            // gen download url
            string url = string.Format("{0}?cryptString={1}&FeatureType={2}", _sLicenseCheckerUrl, myCryptedString, ((int)featureType).ToString());

            // start web client
            WebClient web = new WebClient();
            try
            {
                // check, if https on the local machine, accept its server certificate
                if (url.Contains("https://localhost"))
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = ((sender, cert, chain, sslPolicyErrors) =>
                    {
                        if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
                            return true;
                        HttpWebRequest request = sender as HttpWebRequest;
                        return (request != null && request.RequestUri.IsLoopback);
                    });

                // Start the web response in async mode
                web.DownloadStringCompleted += new DownloadStringCompletedEventHandler(web_DownloadStringCompleted);
                // The random key travels as user state and is compared with the second field of
                // the decrypted reply.
                web.DownloadStringAsync(new Uri(url), sRandom);
            }
            catch (Exception)
            {
                // fire negative event, license is lost
                OnLicenseChecked(new LicenseCheckedEventArgs(false, Resources.resLicenseBannerError));
            }
        }
        /// <summary>
        /// Checks, whether a device needs an old or a newer license.
        /// True indicates that the device needs an old license; false indicates that the device has a newer license.
        /// </summary>
        internal bool NeedOldLicense(DeviceTypeEnum deviceType)
        {
            // A device type that is in neither list gives false from both NeedOldLicense and
            // NeedNextGenLicense.
            return _deviceTypesOld.Contains(deviceType);
        }
        /// <summary>
        /// Checks, whether a device needs an old or a newer license.
        /// True indicates that the device needs a newer license; false indicates that the device has an old license.
        /// </summary>
        internal bool NeedNextGenLicense(DeviceTypeEnum deviceType)
        {
            return _deviceTypesNextGen.Contains(deviceType);
        }

        #endregion

        #region Events

        private void OnLicenseChecked(LicenseCheckedEventArgs e)
        {
            if (LicenseChecked != null)
                LicenseChecked(this, e);
        }

        #endregion

        #region Event handlers

        void web_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Starts as a failure. A download error, a decrypt failure, a reply without exactly
            // two '|' fields, or a key mismatch all leave it unchanged.
            LicenseCheckedEventArgs args = new LicenseCheckedEventArgs(false, Resources.resLicenseBannerError);

            if (e.Error == null)
            {
                try
                {
                    // Evaluate the result
                    string sResult = e.Result;

                    // Decrypt the string
                    string sClear = TDES_Encryption.DecryptString(sResult, csPassPhrase);
                    // The expected clear text is "<status>|<key>", for example "OK|123456" for a
                    // request sent with key 123456.
                    string[] split = sClear.Split('|');

                    // str0 = OK; str1 = Unique KEY
                    if (split.Length == 2)
                    {
                        // check, if unique keys match
                        string uniqueKey = (string)e.UserState;
                        if (split[1] == uniqueKey)
                        {
                            // prepare args object
                            args.LicenseWarning = split[0];
                            // Only the exact text "OK" passes. Any other status is passed on as
                            // the warning with OK false.
                            args.OK = (args.LicenseWarning == "OK");
                        }
                    }
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                }
                catch (Exception)
                {
                }
            }

            // The sender is the WebClient created in CheckLicense. The handler is detached and the
            // client disposed, so each check leaves nothing subscribed.
            WebClient web = (WebClient)sender;
            web.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(web_DownloadStringCompleted);
            web.Dispose();
            web = null;

            // Fire event
            OnLicenseChecked(args);
        }

        #endregion

    }
    #endregion
}
