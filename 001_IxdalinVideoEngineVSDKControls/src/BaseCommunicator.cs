using System;
using System.Net;
using System.IO;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// Base for device communicators that send CGI commands over HTTP. Subclasses supply the
    /// command-type parsing and the reply evaluation that the asynchronous path relies on.
    /// </summary>
    internal abstract class BaseCommunicator
    {
        #region Variables

        private string _sCGICommandType;

        #endregion

        #region Events

        internal event CGICompletedEventHandler CGICompleted;

        #endregion

        #region Properties
        /// <summary>
        /// The command type for CGI commands as defined in the XML-file.
        /// </summary>
        protected string CGICommandType
        {
            get { return _sCGICommandType; }
            set { _sCGICommandType = value; }
        }

        #endregion

        #region Construction

        protected BaseCommunicator()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sends a command via 'http request'.
        /// This is the synchronous version. It blocks the thread until the command is completed.
        /// </summary>
        /// <param name="sUrl">The command string to be sent to the device.</param>
        /// <param name="credentials">Credentials used by the Httpweb request to authenticate an http command.</param>
        /// <returns>A string containing the result of the communication. (The XML-Source code, e.g.)</returns>
        /// <exception cref="WebException"/>
		internal virtual string SendCGICommand(string sUrl, NetworkCredential credentials)
        {
            // The WebClient can connect to the device by http and provides several streams.
            // The OpenRead Methode returns a Stream that will be used to retrieve the the Webstream used to send commands, including the credentials.
            WebClient client = new WebClient();
            // The synchronous path neither stores the command type nor raises CGICompleted. The
            // reply text goes straight back to the caller.
            Stream stream = null;

            // Credential are only set, when not null
            if (credentials != null)
                client.Credentials = credentials;

            // now read the commandstream.
            try
            {
                stream = client.OpenRead(sUrl);
            }
            catch (WebException e)
            {
                throw e;
            }

            StreamReader streamReader = new StreamReader(stream);
            try
            {
                return streamReader.ReadToEnd();
            }
            finally
            {
                stream.Close();
                streamReader.Close();
            }
        }

        /// <summary>
        /// Sends a command via 'http request'.
        /// This is the asynchronous version. It does not block the thread until the command is completed. Instead it fires an event when it's done.
        /// </summary>
        /// <param name="sUrl">The command string to be sent to the device.</param>
        /// <param name="credentials">Credentials used by the Httpweb request to authenticate an http command.</param>
        internal virtual void SendCGICommandAsync(string sUrl, NetworkCredential credentials)
        {
            // The command type is stored before the request starts so EvaluateCGICommand can use
            // it when the reply arrives. It is held in one field per communicator.
            SaveCGICommandType(sUrl);

            WebClient client = new WebClient();

            // Credential are only set, when not null
            if (credentials != null)
                client.Credentials = credentials;

            client.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
            // An invalid URL throws here, synchronously, and no CGICompleted event is raised for
            // it.
            client.OpenReadAsync(new Uri(sUrl));
        }

        internal abstract bool IsCameraNameStampingOn(string sIP);
        internal abstract void SetCameraNameStampingOn(string sIP, bool bOn);
        internal abstract string GetCameraName2(string sIP, int iCamera);
        internal abstract void SetCameraName2(string sIP, int iCamera, string sCameraName2);

        #endregion

        #region Events

        /// <summary>
        /// Fires the CGICompleted event.
        /// </summary>
        /// <param name="e">The event args.</param>
		protected void OnCGICompleted(CGICompletedEventArgs e)
        {
			// With no subscribers the result is dropped.
			CGICompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Saves the CGI CommandType for a http CGI command string.
        /// </summary>
        /// <param name="sUrl">a string for a CGI command.</param>
        protected abstract void SaveCGICommandType(string sUrl);

        /// <summary>
        /// Evaluates the response received from the CGI interface and updates/inserts states in the model clone. 
        /// </summary>
        /// <param name="sData">The response received from the CGI interface.</param>
        /// <returns>Result and eventually error details.</returns>
        protected abstract CGICompletedEventArgs EvaluateCGICommand(string sData);

        #endregion

        #region Event handlers

        private void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // Every branch below assigns args, so one event follows each completed request.
            CGICompletedEventArgs args;

            // Cancelled and Error must be checked before e.Result is read, because reading it
            // throws in either case.
            if (e.Cancelled)
            {
                args = new CGICompletedEventArgs(false, "The CGI web request has been cancelled.");
            }
            else if (e.Error != null)
            {
                args = new CGICompletedEventArgs(false, e.Error.Message);
            }
            else
            {
                Stream commandStream = e.Result;
                StreamReader streamReader = new StreamReader(commandStream);
                try
                {
                    string sData = streamReader.ReadToEnd();
                    // Exceptions from EvaluateCGICommand other than IOException or WebException
                    // are not caught here, and then CGICompleted is not raised.
                    args = EvaluateCGICommand(sData);
                }
                catch (Exception ex) when (ex is IOException || ex is WebException)
                {
                    // A reply broken off while it is read is reported like a failed request.
                    args = new CGICompletedEventArgs(false, ex.Message);
                }
                finally
                {
                    commandStream.Close();
                    streamReader.Close();
                }
            }

            OnCGICompleted(args);
        }

        #endregion
    }
}
