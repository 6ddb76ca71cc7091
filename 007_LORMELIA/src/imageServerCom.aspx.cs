/*
 * Keeps one site-wide table of connection ids, each with a train name and a last-seen time, and
 * answers plain-text calls against it. A client registers with action=request, which adds its id
 * or updates its train and time. Later action=notificate calls refresh that time and return the
 * snapshot file path of the id's train, if the file exists. A call with
 * action=checkConnectionTimeouts drops entries idle for 30 seconds or more. Every access to the
 * static list happens under one static lock. TrainConnection and TrainCamera are XML-serializable
 * records.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LORMELIA.Classes;

namespace LORMELIA
{
    public class imageServerCom : Page
    {
        /// <summary>
        /// Guards m_ConnectionMapping across concurrent requests; request and notificate lock it
        /// themselves, and Page_Load holds it around checkConnectionTimeouts.
        /// </summary>
        private static Object m_objectLocker = new Object();
        /// <summary>
        /// request adds an entry only when its connection id is not yet present, so it keeps at
        /// most one entry per id. Static, because a new page object serves each request: the mapping
        /// lives as long as the site.
        /// </summary>
        private static List<TrainConnection> m_ConnectionMapping = new List<TrainConnection>();

        /// <summary>
        /// Runs the call that the parameter action names (request with train and connectionId, notificate
        /// with connectionId, checkConnectionTimeouts) and writes its answer as plain text.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/plain";
            // A missing or unknown action writes nothing, so the text/plain body stays empty.
            switch (Request["action"])
            {
                case "request":
                    // request returns a bool, so the body is the text True.
                    Response.Write(request(Request["train"], Request["connectionId"]));
                    break;
                case "notificate":
                    Response.Write(notificate(Request["connectionId"]));
                    break;
                case "checkConnectionTimeouts":
                    // checkConnectionTimeouts takes no lock of its own, so the caller must hold it
                    // here.
                    lock (m_objectLocker)
                        checkConnectionTimeouts();
                    break;
            }
        }

        private string notificate(string connectionId)
        {
            try
            {
                lock (m_objectLocker)
                {
                    string cameraName = null;
                    // The loop does not break, so a duplicate id would be refreshed too and the
                    // last match's train would win.
                    for (int i = 0; i < m_ConnectionMapping.Count; i++)
                    {
                        if (m_ConnectionMapping[i].connectionId == connectionId)
                        {
                            cameraName = m_ConnectionMapping[i].train;
                            m_ConnectionMapping[i].timestamp = DateTime.Now;
                        }
                    }

                    // An id that was never registered, or has timed out, gets an empty answer.
                    if (cameraName == null) return "";
                    // Example: train T1 gives imageOutputPath +
                    // "images/snapshot_CameraViewframe_T1.jpg". The path is returned only while
                    // that file exists; otherwise the answer is empty.
                    if (!System.IO.File.Exists(LORMELIA.Classes.Settings.imageOutputPath + @"images/snapshot_CameraViewframe_" + cameraName + ".jpg")) return "";
                    return LORMELIA.Classes.Settings.imageOutputPath + @"images/snapshot_CameraViewframe_" + cameraName + ".jpg";
                }
            }
            catch (Exception ex)
            {
                // The error is traced, and the caller still gets the empty string below.
                Tracer.writeError(ex.Message + " " + ex.StackTrace);
            }
            return "";
        }

        private bool request(string train, string connectionId)
        {
            try
            {
                lock (m_objectLocker)
                {
                    bool bConnectionIdFound = false;
                    // Registering an id again replaces its train and resets its idle time instead
                    // of adding a second entry.
                    for (int i = 0; i < m_ConnectionMapping.Count; i++)
                    {
                        if (m_ConnectionMapping[i].connectionId == connectionId)
                        {
                            m_ConnectionMapping[i].train = train;
                            m_ConnectionMapping[i].timestamp = DateTime.Now;
                            bConnectionIdFound = true;
                            break;
                        }
                    }

                    if (!bConnectionIdFound)
                    {
                        TrainConnection newConnection = new TrainConnection();
                        newConnection.train = train;
                        newConnection.connectionId = connectionId;
                        newConnection.timestamp = DateTime.Now;                        
                        m_ConnectionMapping.Add(newConnection);
                    }
                }            
            }
            catch (Exception ex)
            {
                Tracer.writeError(ex.Message + " " + ex.StackTrace);
            }
            // The result is true even when an exception was traced.
            return true;
        }        
        private void checkConnectionTimeouts()
        {
            // Expired entries are collected first and removed afterwards, because removing from a
            // List inside its foreach would throw InvalidOperationException.
            List<TrainConnection> timeoutConnections = new List<TrainConnection>();
            DateTime timestampCheck = DateTime.Now;
            foreach(TrainConnection connect in m_ConnectionMapping)
            {
                TimeSpan diff = timestampCheck- connect.timestamp;
                // Example: an entry last touched at 10:00:00 is dropped by a check at 10:00:30 or
                // later and kept by one at 10:00:29.
                if (diff.TotalSeconds >= 30) timeoutConnections.Add(connect);
            }
            foreach(TrainConnection connection in timeoutConnections)
            {
                m_ConnectionMapping.Remove(connection);
            }
        }
    }
    [Serializable]
    public class TrainConnection
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Train")]
        public string train;
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ConnectionId")]
        public string connectionId;
        /// <summary>
        /// Kept out of the XML; only the timeout check and the two refreshing calls use it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime timestamp;
    }

    /// <summary>
    /// Links a train to a camera and a server, all three written as XML attributes.
    /// </summary>
    [Serializable]
    public class TrainCamera
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Train")]
        public string train;
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Camera")]
        public string camera;
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Server")]
        public string server;
    }
}
