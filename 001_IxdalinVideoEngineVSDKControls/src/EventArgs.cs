/*
 * Defines event payloads for reconnection, on/off toggles, stopped media recording, completed CGI
 * commands and license checks. Each class is a plain mutable holder: the parameterless constructor
 * sets defaults, and a second constructor fills every field without validation.
 * BVIPCommunicator.EvaluateCGICommand builds a CGICompletedEventArgs from a device reply and
 * relies on its defaults of OK false and an empty Response when the reply sets neither.
 */
using System;

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.AxCameoLib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// Carries the connection string and unique ID in force before a reconnect, together with the
    /// DataStream involved. All three are null after the parameterless constructor.
    /// </summary>
    internal class ReconnectEventArgs : EventArgs
    {
        private string _sOldConnectionString;
        private string _sOldUniqueID;
        private DataStream _stream;              

        public ReconnectEventArgs()
        {
            _sOldConnectionString = null;
            _sOldUniqueID = null;
            _stream = null;
        }
                        
        public ReconnectEventArgs(string sOldConnectionString, string sOldUniqueID, DataStream stream)
        {
            _sOldConnectionString = sOldConnectionString;
            _sOldUniqueID = sOldUniqueID;
            _stream = stream;
        }
                        
        public string OldConnectionString
        {
            get
            {
                return _sOldConnectionString;
            }
            set
            {
                _sOldConnectionString = value;
            }
        }

        public string OldUniqueID
        {
            get
            {
                return _sOldUniqueID;
            }
            set
            {
                _sOldUniqueID = value;
            }
        }                
        
        public DataStream Stream
        {
            get
            {
                return _stream;
            }
            set
            {
                _stream = value;
            }
        }
    }


    /// <summary>
    /// Carries a single on/off state, which is off by default.
    /// </summary>
    internal class ToggleEventArgs : EventArgs
    {
        private bool _bOn;

        public ToggleEventArgs()
        {            
            _bOn = false;
        }

        public ToggleEventArgs(bool bOn)
        {
            _bOn = bOn;
        }

        public bool On
        {
            get
            {
                return _bOn;
            }
            set
            {
                _bOn = value;
            }
        }
    }


    /// <summary>
    /// Reports why recording stopped, as a RecordingStoppedEnum reason plus free text, along with
    /// the DataStream. The defaults are Unknown, an empty string and null.
    /// </summary>
    internal class MediaRecordingStopppedEventArgs : EventArgs
    {
        private RecordingStoppedEnum _reason;
        private string _sReasonString;        
        private DataStream _stream;
        
        public MediaRecordingStopppedEventArgs()
        {
            _reason = RecordingStoppedEnum.Unknown;
            _sReasonString = "";            
            _stream = null;
        }

        public MediaRecordingStopppedEventArgs(RecordingStoppedEnum reason, string sReasonString, DataStream stream)
        {
            _reason = reason;
            _sReasonString = sReasonString;            
            _stream = stream;
        }

        public RecordingStoppedEnum Reason
        {
            get
            {
                return _reason;
            }
            set
            {
                _reason = value;
            }
        }

        public string ReasonString
        {
            get
            {
                return _sReasonString;
            }
            set
            {
                _sReasonString = value;
            }
        }
        
        public DataStream Stream
        {
            get
            {
                return _stream;
            }
            set
            {
                _stream = value;
            }
        }
    }


    /// <summary>
    /// Holds the outcome of a CGI command. After BVIPCommunicator evaluates a reply, Response holds
    /// a value, a message count, an error name or an exception message. The parameterless
    /// constructor never leaves it null.
    /// </summary>
    internal class CGICompletedEventArgs : EventArgs
    {        
        private bool _bOK;
        private string _sResponse;

        public CGICompletedEventArgs()
        {
            _bOK = false;
            _sResponse = "";
        }

        public CGICompletedEventArgs(bool bOK, string sResponse)
        {            
            _bOK = bOK;
            _sResponse = sResponse;
        }

        public bool OK
        {
            get
            {
                return _bOK;
            }
            set
            {
                _bOK = value;
            }
        }

        public string Response
        {
            get
            {
                return _sResponse;
            }
            set
            {
                _sResponse = value;
            }
        }

    }


    /// <summary>
    /// Holds a license check result. OK defaults to false and LicenseWarning to an empty string, so
    /// an unfilled instance reads as a failed check with no warning.
    /// </summary>
    internal class LicenseCheckedEventArgs : EventArgs
    {
        private bool _bOK;
        private string _sLicenseWarning;

        public LicenseCheckedEventArgs()
        {
            _bOK = false;
            _sLicenseWarning = "";
        }
        
        public LicenseCheckedEventArgs(bool bOK, string sLicenseWarning)
        {
            _bOK = bOK;
            _sLicenseWarning = sLicenseWarning;
        }

        public bool OK
        {
            get
            {
                return _bOK;
            }
            set
            {
                _bOK = value;
            }
        }

        public string LicenseWarning
        {
            get
            {
                return _sLicenseWarning;
            }
            set
            {
                _sLicenseWarning = value;
            }
        }
    }
}
