/*
 * Keeps one controller's link to a video device. It can open its own connection, either
 * synchronously with up to three tries or asynchronously through a connector callback, or it can
 * attach to a proxy that already exists. Each successful path holds a SharedDeviceProxy, adds a
 * reference to it and sets the connected flag. Disconnect drops that reference and closes the
 * device once no reference remains. Subclasses supply DoDisconnect and DoReconnect, which run
 * inside Disconnect and Reconnect, and every finished connect raises Connected with the result
 * code, its text and the connection string.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Ixdalin.VideoEngine.VSDKControls.Properties;
using Ixdalin.VideoSDK.Device;
using ConnectResultEnum = Ixdalin.VideoSDK.Device.ConnectResultEnum;
using DeviceProxy = Ixdalin.VideoSDK.Device.DeviceProxy;

namespace Ixdalin.VideoEngine.VSDKControls
{
    internal abstract class BaseController : IBaseController
    {
        /// <summary>
        /// Reference-counted proxy that other controllers may share; null while no connection is
        /// held.
        /// </summary>
        private SharedDeviceProxy _deviceProxy;
        private string _sInOutName;
        private int _iInOutIndex;
        /// <summary>
        /// This controller's own flag; IsConnected also needs the proxy itself to report a live
        /// link.
        /// </summary>
        private bool _bConnected;
        private TristateBoolean _bPTZPriority;
        /// <summary>
        /// Created lazily by the connect methods, because Disconnect and a failed asynchronous
        /// attempt set it to null.
        /// </summary>
        private DeviceConnector _deviceConnector;
        private DeviceSubType _subtype;

        protected abstract void DoDisconnect();
        protected abstract void DoReconnect(SharedDeviceProxy deviceProxyOld);

        internal BaseController()
        {
            _sInOutName = null;
            _iInOutIndex = 0;
            _bConnected = false;
            _bPTZPriority = TristateBoolean.NotTested;
            _deviceConnector = new DeviceConnector();
            _subtype = DeviceSubType.Unknown;
        }

        public SharedDeviceProxy DeviceProxyObject
        {
            get { return _deviceProxy; }
        }

        public DeviceSubType SubType
        {
            // While not connected the stored subtype is reported: Unknown, or the one of the last
            // ConnectAsync.
            get { return IsConnected ? _deviceProxy.SubType : _subtype; }
        }

        public string ConnectionString
        {
            get { return _deviceProxy == null ? null : _deviceProxy.ConnectionString; }
        }

        public string IP
        {
            get { return _deviceProxy == null ? null : _deviceProxy.IP; }
        }

        public bool IsConnected
        {
            // A link that dropped on the device side leaves _bConnected true but makes this false,
            // so the connect methods still run Disconnect to release the stale reference.
            get { return VSDKCommon.IsConnected(_deviceProxy) && _bConnected; }
        }

        public virtual TristateBoolean HasPTZPriority
        {
            get { return _bPTZPriority; }
            set { _bPTZPriority = value; }
        }

        protected string InOutName
        {
            get { return _sInOutName; }
            set { _sInOutName = value; }
        }

        protected int InOutIndex
        {
            get { return _iInOutIndex; }
            set { _iInOutIndex = value; }
        }

        public void Connect(string sConnectionString, string sProgID)
        {
            if (sConnectionString == null)
            {
                throw new ArgumentNullException("sConnectionString");
            }
            if (sProgID == null)
            {
                sProgID = "";
            }

            if (IsConnected)
            {
                throw new Exception("Device is already connected.");
            }
            // A device link that dropped still holds this controller's reference; it is released
            // before the new connection replaces it.
            Disconnect();

            Ixdalin.VideoSDK.Device.DeviceProxy proxy = null;
            const int maxRetries = 3;
            int attempt;

            sConnectionString = VSDKCommon.ConvertConnectionString(sConnectionString);

            if (_deviceConnector == null)
            {
                _deviceConnector = new DeviceConnector();
            }

            bool connected = false;
            Exception exception = null;
            // Each failed attempt, including the last, sleeps 1000 ms. Three failures therefore
            // wait about 3 seconds on top of the connect calls before the error is thrown.
            for (attempt = 0; attempt < maxRetries; attempt++)
            {
                // Only the error from the last attempt is kept and reported. The proxy of a failed
                // attempt is closed before the next one replaces it.
                exception = null;
                if (proxy != null)
                {
                    try
                    {
                        proxy.Disconnect();
                    }
                    catch (Exception)
                    {
                    }
                    proxy = null;
                }
                try
                {
                     proxy = _deviceConnector.Connect(sConnectionString, sProgID);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                // CrUnknownHost is accepted as a success here, just as CrOK is.
                connected = exception == null
                    && (proxy.ConnectionState == ConnectResultEnum.CrOK
                        || proxy.ConnectionState == ConnectResultEnum.CrUnknownHost);
                if (connected) { break; }
                Thread.Sleep(1000);
            }
            if (!connected)
            {
                // Generic text used when no proxy came back; a returned proxy replaces it with
                // text built from that proxy's state and subtype.
                string connectionStateString = VSDKCommon.GetConnectionStateString(null, DeviceSubType.Unknown);
                if (proxy != null)
                {
                    var subType = VSDKCommon.GetSubType(sProgID);
                    connectionStateString = VSDKCommon.GetConnectionStateString(proxy, subType);
                    try
                    {
                        proxy.Disconnect();
                    }
                    catch (Exception)
                    {
                        //no exception passed out
                    }
                }
                if (exception == null)
                {
                    throw new VSDKException(connectionStateString);
                }
                // A connect error whose message starts with "Cannot connect to device" becomes the
                // resource text; any other error is rethrown as VideoSDKException with its
                // message.
                if (exception.Message.StartsWith("Cannot connect to device"))
                {
                    throw new VSDKException(Resources.resConnectionFailure);
                }
                throw new VideoSDKException(exception.Message);
            }
                        
            var deviceSubType = VSDKCommon.GetSubType(sProgID);
            // Stores the converted connection string, so ConnectionString returns that form rather
            // than the caller's input.
            _deviceProxy = new SharedDeviceProxy(proxy, deviceSubType, sConnectionString);
            // Each AddRef here is matched by the RemoveRef in Disconnect.
            _deviceProxy.AddRef();
            _bConnected = true;

            var args = new ConnectEventArgs
                       {
                           ConnectResult = proxy.ConnectionState,
                           ConnectResultString = VSDKCommon.GetConnectionStateString(proxy.ConnectionState, deviceSubType),
                           ConnectionString = sConnectionString
                       };
            OnConnected(args);
        }

        /// <summary>
        /// Starts opening a device connection and returns at once; the result arrives in
        /// _deviceConnector_ConnectResult, which raises Connected.
        /// </summary>
        public void ConnectAsync(string sConnectionString, string sProgID)
        {
            if (sConnectionString == null)
            {
                throw new ArgumentNullException("sConnectionString");
            }
            if (sProgID == null)
            {
                sProgID = "";
            }

            if (IsConnected)
            {
                throw new Exception("Device is already connected.");
            }
            Disconnect();

            sConnectionString = VSDKCommon.ConvertConnectionString(sConnectionString);

            // Disconnect and a failed attempt clear the connector, so it is recreated here.
            if (_deviceConnector == null)
            {
                _deviceConnector = new DeviceConnector();
            }
            // Stored before the request starts, so the callback and the SubType property can
            // report it while the connection is still pending.
            _subtype = VSDKCommon.GetSubType(sProgID);

            // Attached once per connector.
            _deviceConnector.ConnectResult -= _deviceConnector_ConnectResult;
            _deviceConnector.ConnectResult += _deviceConnector_ConnectResult;
            try
            {
                _deviceConnector.ConnectAsync(sConnectionString, sProgID);
            }
            catch (Exception ex)
            {
                throw new VideoSDKException(ex.Message);
            }
        }

        /// <summary>
        /// Attaches to a proxy opened elsewhere; the added reference keeps the device open until
        /// every controller that shares it has disconnected. The result text uses this controller's
        /// stored subtype, not the proxy's.
        /// </summary>
        public void Connect(SharedDeviceProxy deviceProxy)
        {
            if (deviceProxy == null)
            {
                throw new ArgumentNullException("deviceProxy", "Device proxy object is null");
            }

            if (IsConnected)
            {
                throw new Exception("Device is already connected.");
            }
            Disconnect();

            _deviceProxy = deviceProxy;
            _deviceProxy.AddRef();
            _bConnected = true;

            var args = new ConnectEventArgs
                       {
                           ConnectResult = deviceProxy.ConnectionState,
                           ConnectResultString = VSDKCommon.GetConnectionStateString(deviceProxy.ConnectionState, _subtype),
                           ConnectionString = deviceProxy.ConnectionString
                       };
            OnConnected(args);
        }

        /// <summary>
        /// Synchronized locks on this instance, so Disconnect calls on one controller run one at a
        /// time. With the flag already false it returns at once and DoDisconnect is not called.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Disconnect()
        {
            if (!_bConnected)
            {
                return;
            }
            
            DoDisconnect();

            _bConnected = false;
            // The next connect creates a fresh connector and handler registration.
            _deviceConnector = null;

            try
            {
                // Example: two controllers share a proxy with RefCount 2. The first Disconnect
                // brings it to 1 and the device stays open; the second brings it to 0 and closes
                // it.
                _deviceProxy.RemoveRef();
                if (_deviceProxy.RefCount == 0)
                {
                    _deviceProxy.Disconnect();
                }
                _deviceProxy = null;
            }
            catch (Exception ex)
            {
                // By this point _bConnected is already false, so if RemoveRef or the close throws,
                // _deviceProxy keeps its old value.
                throw new VideoSDKException(ex.Message);
            }
        }

        protected virtual void CheckConnected()
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("Device is not connected.");
            }
        }

        /// <summary>
        /// An InOutIndex of 0 counts as no input or output selected; a null message falls back to
        /// the default text.
        /// </summary>
        protected virtual void CheckInOutSet(string sErrorMessage)
        {
            if (InOutIndex == 0)
            {
                if (sErrorMessage == null)
                {
                    sErrorMessage = "Input/Output was not set.";
                }
                throw new InvalidOperationException(sErrorMessage);
            }
        }

        protected virtual void Reconnect(bool bPreserveInOut)
        {
            int iInOutIndexOld = InOutIndex;
            string sInOutNameOld = InOutName;
            // Captured before Disconnect clears the field, because the reconnect needs its
            // connection string and ProgID.
            SharedDeviceProxy deviceProxyOld = _deviceProxy;

            Disconnect();
            // This opens a new dedicated proxy with retries instead of reattaching to the shared
            // one. DoReconnect then receives the old proxy so the subclass can restore its state.
            Connect(deviceProxyOld.ConnectionString, deviceProxyOld.ProgID);
            DoReconnect(deviceProxyOld);

            // Without preservation, CheckInOutSet fails until a subclass selects an input or
            // output again.
            if (!bPreserveInOut)
            {
                _sInOutName = null;
                _iInOutIndex = 0;
            }

            // Marks the new proxy as not shareable.
            _deviceProxy.IsShareable = false;
        }

        #region OnReconnect Events

        public event ConnectEventHandler Connected;
        public event EventHandler BeforeReconnect;
        public event ReconnectEventHandler AfterReconnect;

        protected virtual void OnBeforeReconnect(EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call does not cause a null invocation.
            var ev = BeforeReconnect;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        protected virtual void OnAfterReconnect(ReconnectEventArgs e)
        {
            var ev = AfterReconnect;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        private void OnConnected(ConnectEventArgs e)
        {
            var ev = Connected;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        #endregion

        #region VSDK Events

        /// <summary>
        /// Appends one line stamped to the millisecond. The writer is closed in finally, and any IO
        /// error is swallowed so logging cannot break the caller.
        /// </summary>
        private void WriteLogLine(string sText)
        {
            try
            {
                var sw = new StreamWriter("c:\\S3K_Logging\\VideoEngine\\BaseController.log", true);
                try
                {
                    sw.WriteLine(string.Format("{0}:\t{1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss fff"), sText));
                }
                finally
                {
                    sw.Close();
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// Runs when an asynchronous attempt started by ConnectAsync finishes. It raises Connected
        /// on success and failure alike, so subscribers must check ConnectResult.
        /// </summary>
        private void _deviceConnector_ConnectResult(ConnectResultEnum ConnectResult, string URL, DeviceProxy Proxy)
        {
            // Uses the same success rule as the synchronous Connect: CrOK or CrUnknownHost.
            _bConnected = (ConnectResult == ConnectResultEnum.CrOK || ConnectResult == ConnectResultEnum.CrUnknownHost);
            if (_bConnected)
            {
                _deviceProxy = new SharedDeviceProxy(Proxy, _subtype, URL);
                _deviceProxy.AddRef();
            }
            else
            {
                if (Proxy != null)
                {
                    try
                    {
                        Proxy.Disconnect();
                    }
                    catch(Exception) {}
                }
                // Dropping the connector means the next ConnectAsync builds a new one and attaches
                // the handler again.
                _deviceConnector = null;
                GC.Collect();
            }

            var args = new ConnectEventArgs
                           {
                               ConnectResult = ConnectResult,
                               ConnectResultString = VSDKCommon.GetConnectionStateString(ConnectResult, _subtype),
                               ConnectionString = URL
                           };
            OnConnected(args);
        }
        #endregion
    }
}
