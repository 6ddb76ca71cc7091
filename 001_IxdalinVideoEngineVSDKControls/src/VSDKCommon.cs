/*
 * Holds internal value types for track metadata and recorded spans, plus a static helper that
 * encrypts and decrypts strings with Triple DES under a passphrase. TrackInfo copies a Track and
 * converts its times through VSDKCommon.GetLocalDateTime, while Record pairs a track id with a
 * start and an end. EncryptString and DecryptString each get a provider from GetTDES_Provider,
 * which keys it through GetTdesKey. They turn UTF-8 text into Base64 ciphertext and back.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// Snapshot of a Track's fields; IsValid is true after construction and false after Invalidate
    /// or for default(TrackInfo).
    /// </summary>
    internal struct TrackInfo
    {
        internal TrackInfo(Track track)
        {
            _iTrackId = track.TrackID;
            _sName = track.Name;
            _sSourceURL = track.SourceURL;
            _iSourceID = track.SourceID;
            // If converting the start time throws NotImplementedException, MinValue is used, and
            // the end time below falls back to MaxValue, so an unconvertible time widens the
            // range; any other exception propagates.
            try
            {
                _dtStartTime = VSDKCommon.GetLocalDateTime(track.StartTime);
            }
            catch (NotImplementedException ex)
            {
                _dtStartTime = DateTime.MinValue;
            }
            try
            {
                _dtEndTime = VSDKCommon.GetLocalDateTime(track.EndTime);
            }
            catch (NotImplementedException ex)
            {
                _dtEndTime = DateTime.MaxValue;
            }
            _bIsValid = true;
        }
        internal int TrackID { get { return _iTrackId; } }
        internal string Name { get { return _sName; } }
        internal string SourceURL { get { return _sSourceURL; } }
        internal int SourceID { get { return _iSourceID; } }
        internal DateTime StartTime { get { return _dtStartTime; } }
        internal DateTime EndTime { get { return _dtEndTime; } }
        internal bool IsValid { get { return _bIsValid; } }
        /// <summary>
        /// Resets every field; EndTime becomes MinValue here, unlike the MaxValue fallback in the
        /// constructor.
        /// </summary>
        internal void Invalidate()
        {
            _bIsValid = false;
            _iTrackId = 0;
            _sName = null;
            _sSourceURL = null;
            _iSourceID = 0;
            _dtStartTime = DateTime.MinValue;
            _dtEndTime = DateTime.MinValue;
        }

        private int _iTrackId;
        private string _sName;
        private string _sSourceURL;
        private int _iSourceID;
        private DateTime _dtStartTime;
        private DateTime _dtEndTime;
        private bool _bIsValid;


    }
    /// <summary>
    /// Mutable struct: setting Start or End on a copy, such as one read from a list, leaves the
    /// stored value unchanged.
    /// </summary>
    internal struct Record
    {
        #region Member Variables
        private int _iTrackId;
        private DateTime _dtStart;
        private DateTime _dtEnd;
        #endregion

        #region Constructors
        public Record(int iTrackId, DateTime dtStart, DateTime dtEnd)
        {
            _iTrackId = iTrackId;
            _dtStart = dtStart;
            _dtEnd = dtEnd;
        }
        #endregion

        #region Public Properties
        public int TrackId { get { return _iTrackId; } set { _iTrackId = value; } }
        public DateTime Start { get { return _dtStart; } set { _dtStart = value; } }
        public DateTime End { get { return _dtEnd; } set { _dtEnd = value; } }
        #endregion

    }
    public class TDES_Encryption
    {        
        /// <summary>
        /// PKCS7 pads the UTF-8 bytes up to the next multiple of 8 and always adds at least one
        /// byte. A 5-byte message gives 8 bytes of ciphertext and 12 Base64 characters; an 8-byte
        /// message gives 16 bytes and 24 characters.
        /// </summary>
        public static string EncryptString(string Message, string Passphrase)
        {
            byte[] Results;
            UTF8Encoding UTF8 = new UTF8Encoding();
            
            // TDES provider keyed from the passphrase.
            TripleDESCryptoServiceProvider TDESProvider = GetTDES_Provider(Passphrase);

            // Convert the data to a byte array.
            byte[] DataToEncrypt = UTF8.GetBytes(Message);

            try
            {
                // Get an encryptor.
                ICryptoTransform Encryptor = TDESProvider.CreateEncryptor();
                
                // Encrypt the data.
                Results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            finally
            {
                // Clear the TDES provider of any sensitive information.
                TDESProvider.Clear();
            }

            // Return the encrypted data as a Base64 string.
            return Convert.ToBase64String(Results);
        }

        /// <summary>
        /// Decryption needs the passphrase used to encrypt. Malformed Base64 throws
        /// FormatException, and a wrong passphrase typically fails the padding check with
        /// CryptographicException.
        /// </summary>
        public static string DecryptString(string Message, string Passphrase)
        {
            byte[] Results;

            UTF8Encoding UTF8 = new UTF8Encoding();

            // TDES provider keyed from the passphrase.
            TripleDESCryptoServiceProvider TDESProvider = GetTDES_Provider(Passphrase);

            // Convert the Base64 data to a byte array.
            byte[] DataToDecrypt = Convert.FromBase64String(Message);

            try
            {
                // Get a decryptor.
                ICryptoTransform Decryptor = TDESProvider.CreateDecryptor();
                
                // Decrypt the data.
                Results = Decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
            }
            finally
            {
                // Clear the TDES provider of any sensitive information.
                TDESProvider.Clear();
            }

            // Return the decrypted data as a string.
            return UTF8.GetString(Results);
        }

        /// <summary>
        /// Builds a 24-byte key. The buffer is first filled with 0 to 23, then the 16-byte MD5 hash
        /// of the UTF-8 passphrase overwrites bytes 0 to 15, leaving bytes 16 to 23 the same for
        /// every passphrase.
        /// </summary>
        private static byte[] GetTdesKey(string pass)
        {
            MD5CryptoServiceProvider MD5 = null;
            try
            {
                UTF8Encoding UTF8 = new UTF8Encoding();
                MD5 = new MD5CryptoServiceProvider();
                byte[] TDESKey = MD5.ComputeHash(UTF8.GetBytes(pass));
                byte[] _bTdesKey = new byte[24];
                for (int i = 0; i < 24; i++)
                    _bTdesKey[i] = (byte)i;

                Array.Copy(TDESKey, _bTdesKey, TDESKey.Length);

                return _bTdesKey;
            }
            finally
            {
                // Runs even if hashing throws, so the MD5 instance is cleared on every path once
                // created.
                if (MD5 != null)
                    MD5.Clear();
            }
        }

        /// <summary>
        /// ECB uses no IV, so the key alone drives both directions; changing Mode, Padding or the
        /// key derivation would leave existing ciphertext undecryptable.
        /// </summary>
        private static TripleDESCryptoServiceProvider GetTDES_Provider(string pass)
        {
            TripleDESCryptoServiceProvider TDESProvider = new TripleDESCryptoServiceProvider();
            TDESProvider.Key = GetTdesKey(pass);
            TDESProvider.Mode = CipherMode.ECB;
            TDESProvider.Padding = PaddingMode.PKCS7;
            return TDESProvider;
        }
    }
}
