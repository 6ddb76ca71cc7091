using System;

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.Live;
using Live = Ixdalin.VideoSDK.Live;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// Channel state of the decoder output: set up when the output is chosen or the device comes
    /// back, released on disconnect.
    /// </summary>
    internal partial class DecoderController
    {
        /// <summary>
        /// Creates the state and the event handlers of every channel of the chosen output and
        /// tells listeners that the whole decoder changed. bSubscribeDevice also attaches to the
        /// device's connection state; it is false when the device itself reports it is back.
        /// </summary>
        private void Initialize(bool bSubscribeDevice)
        {
            CheckConnected();
            CheckInOutSet("Video output not specified.");

            try
            {
                ReleaseChannelObjectReferences();
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                Ixdalin.VideoSDK.GCALib.IVideoOutputChannels channels = output.Channels;
                int iChannels = channels.Count;

                _channelValues = new ChannelValues[iChannels];
                _channelEventHandlers = new ChannelEventHandlerClass[iChannels];
                for (int c = 0; c < iChannels; c++)
                {
                    _channelValues[c] = new ChannelValues();
                    _channelValues[c].Sequence = TristateBoolean.NotTested;

                    _channelEventHandlers[c] = new ChannelEventHandlerClass(c + 1, channels[(short)(c + 1)]);
                    _channelEventHandlers[c].ChannelConnectionDisconnection +=
                        new ChannelConnectionDisconnectionEventHandler(_channelEventHandlers_ChannelConnectionDisconnection);
                }

                _output = (Live.VideoOutputClass)output;
                _output.DisplayConfigurationChanged += output_DisplayConfigurationChanged;

                if (bSubscribeDevice)
                {
                    DeviceProxyObject.ConnectionStateChanged -= DeviceProxyObject_ConnectionStateChanged;
                    DeviceProxyObject.ConnectionStateChanged += DeviceProxyObject_ConnectionStateChanged;
                }

                RefreshChannelValues(DeviceProxyObject);
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }

            OnDecoderStateChanged(new DecoderStateChangeEventArgs(null, 0, CameoCount));
        }

        /// <summary>
        /// Detaches from the output and channel objects, which the device replaces when it
        /// reconnects.
        /// </summary>
        private void ReleaseChannelObjectReferences()
        {
            if (_channelEventHandlers != null)
            {
                foreach (ChannelEventHandlerClass handler in _channelEventHandlers)
                {
                    handler.ChannelConnectionDisconnection -=
                        new ChannelConnectionDisconnectionEventHandler(_channelEventHandlers_ChannelConnectionDisconnection);
                }
                _channelEventHandlers = null;
            }

            if (_output != null)
            {
                _output.DisplayConfigurationChanged -= output_DisplayConfigurationChanged;
                _output = null;
            }
        }

        /// <summary>
        /// Releases the PTZ channel, the sequences and the camera connections of this client.
        /// What the decoder shows stays on its monitors.
        /// </summary>
        protected override void DoDisconnect()
        {
            if (_channelValues != null && _iPTZChannel > 0)
            {
                CameraConnection connection = _channelValues[_iPTZChannel - 1].Connection;
                if (connection != null && connection.IsConnected)
                    connection.DisablePTZ();
            }
            _iPTZChannel = 0;

            if (_sequences != null)
            {
                for (int i = 0; i < _sequences.Length; i++)
                {
                    if (_sequences[i] != null)
                        _sequences[i].Clear();
                }
                _sequences = null;
            }

            if (_channelValues != null)
            {
                foreach (ChannelValues channel in _channelValues)
                {
                    channel.Sequence = TristateBoolean.NotTested;
                    channel.Disconnect();
                }
            }

            DeviceProxyObject.ConnectionStateChanged -= DeviceProxyObject_ConnectionStateChanged;
            ReleaseChannelObjectReferences();
        }
    }
}
