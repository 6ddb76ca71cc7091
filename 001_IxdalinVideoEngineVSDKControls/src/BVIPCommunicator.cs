/*
 * Talks to a device over HTTP through rcp.xml query URLs, reading and writing two settings and
 * turning the XML replies into values or errors. Each read or write method builds a URL and sends
 * it through SendCGICommand, passing credentials only for writes. It then parses the reply's
 * result element and throws VSDKException when that element holds an err code. Text settings
 * travel as hex-encoded big-endian UTF-16 through Text2Unicode and Unicode2Text.
 * SaveCGICommandType stores a URL's kind in the shared CGICommandType, which EvaluateCGICommand
 * reads, so the kind must be saved before the reply for that URL is evaluated.
 */
using System;
using System.Net;
using System.Xml;
using System.Text;

namespace Ixdalin.VideoEngine.VSDKControls
{
    internal class BVIPCommunicator : BaseCommunicator
    {
        internal BVIPCommunicator() : base()
        {
        }

        /// <summary>
        /// Returns true when the first dec value in the result is greater than zero. A result with
        /// neither an err nor a dec child yields false, and a dec that is not numeric throws from
        /// Convert.ToInt32.
        /// </summary>
        internal override bool IsCameraNameStampingOn(string sIP)
        {
            bool bRetVal = false;
            string sURL = String.Format("http://{0}/rcp.xml?command=0x0084&type=T_OCTET&direction=READ", sIP);
            string sResponse = SendCGICommand(sURL, null);

            try
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver keeps LoadXml from fetching any external DTD or entity
                // named in the device reply.
                doc.XmlResolver = null;
                doc.LoadXml(sResponse);

                // Only the first result element is examined; its children are scanned in order,
                // and the first err or dec child decides the outcome.
                XmlNode node = doc.GetElementsByTagName("result")[0];

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "err")
                    {
                        throw new VSDKException(GetErrorMessage(childNode.InnerText));
                    }
                    else if (childNode.Name == "dec")
                    {
                        bRetVal = Convert.ToInt32(childNode.InnerText.Trim()) > 0;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bRetVal;
        }

        internal override void SetCameraNameStampingOn(string sIP, bool bOn)
        {
            // Enabling writes 2 and disabling writes 0; IsCameraNameStampingOn counts any positive
            // value it reads as on.
            string sOnOff = bOn ? "2" : "0";
            string sURL = String.Format("http://{0}/rcp.xml?command=0x0084&type=T_OCTET&direction=WRITE&payload={1}", sIP, sOnOff);
            // Writes authenticate as user, with the password looked up from MultiManager.Accounts;
            // the matching read sends no credential.
            NetworkCredential credential = new NetworkCredential("user", MultiManager.Accounts.GetPassword(Account.BVIP_user));
            string sResponse = SendCGICommand(sURL, credential);

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(sResponse);

                XmlNode node = doc.GetElementsByTagName("result")[0];

                // A write succeeds silently unless the result contains an err child, which becomes
                // a VSDKException carrying the mapped error name.
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "err")
                    {
                        throw new VSDKException(GetErrorMessage(childNode.InnerText));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the P_UNICODE string for index iCamera and decodes its hex bytes. Returns an empty
        /// string when the result has no str child.
        /// </summary>
        internal override string GetCameraName2(string sIP, int iCamera)
        {
            string sRetVal = "";
            string sURL = String.Format("http://{0}/rcp.xml?command=0x0a7e&type=P_UNICODE&direction=READ&num={1}", sIP, iCamera);
            string sResponse = SendCGICommand(sURL, null);

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(sResponse);

                XmlNode node = doc.GetElementsByTagName("result")[0];

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "err")
                    {
                        throw new VSDKException(GetErrorMessage(childNode.InnerText));
                    }
                    else if (childNode.Name == "str")
                    {
                        sRetVal = Unicode2Text(childNode.InnerText);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sRetVal;
        }

        internal override void SetCameraName2(string sIP, int iCamera, string sCameraName2)
        {
            // Encodes the name with a 0x prefix and a 0000 terminator, so "AB" becomes
            // 0x004100420000, which is placed in the URL as the payload.
            string sPayload = Text2Unicode(sCameraName2, true, true);
            string sURL = String.Format("http://{0}/rcp.xml?command=0x0a7e&type=P_UNICODE&direction=WRITE&num={1}&payload={2}", sIP, iCamera, sPayload);
            // This write authenticates as service rather than user, using the BVIP_service
            // password.
            NetworkCredential credential = new NetworkCredential("service", MultiManager.Accounts.GetPassword(Account.BVIP_service));
            string sResponse = SendCGICommand(sURL, credential);

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(sResponse);

                XmlNode node = doc.GetElementsByTagName("result")[0];

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "err")
                    {
                        throw new VSDKException(GetErrorMessage(childNode.InnerText));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Classifies the URL by its path. A URL containing neither rcp.xml nor ptz.xml leaves
        /// CGICommandType at its previous value.
        /// </summary>
        protected override void SaveCGICommandType(string sUrl)
        {
            if (sUrl.Contains("/rcp.xml"))
            {
                CGICommandType = "RCP";
            }
            else if (sUrl.Contains("/ptz.xml"))
            {
                CGICommandType = "PTZ";
            }
        }

        /// <summary>
        /// Turns reply data into a CGICompletedEventArgs according to CGICommandType. RCP replies
        /// are parsed as XML. PTZ and any other kind are reported as OK with the default empty
        /// Response, and the data is never looked at.
        /// </summary>
        protected override CGICompletedEventArgs EvaluateCGICommand(string sData)
        {
            CGICompletedEventArgs retValue = new CGICompletedEventArgs();

            if (CGICommandType == "RCP")
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(sData);

                    XmlNodeList nodeList = doc.GetElementsByTagName("message_list");
                    // Exactly one message_list element marks a message-list reply, which is
                    // reported as OK with the msgcnt text, for example "3 messages received.". If
                    // msgcnt is absent, the lookup throws and the catch below reports a failure.
                    if (nodeList.Count == 1)
                    {
                        XmlNode node = doc.GetElementsByTagName("msgcnt")[0];

                        retValue.OK = true;
                        retValue.Response = String.Format("{0} messages received.", node.InnerText);
                    }
                    else
                    {
                        // The direction and type come from the reply itself, so decoding depends
                        // on what the device echoes back, not on the URL that was sent.
                        XmlNode nodeDir = doc.GetElementsByTagName("direction")[0];
                        XmlNode nodeType = doc.GetElementsByTagName("type")[0];
                        XmlNode node = doc.GetElementsByTagName("result")[0];

                        // If the result has no err, dec or str child, the defaults stand: OK is
                        // false and Response is empty.
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.Name == "err")
                            {
                                retValue.OK = false;
                                retValue.Response = GetErrorMessage(childNode.InnerText);
                                break;
                            }
                            else if (childNode.Name == "dec")
                            {
                                retValue.OK = true;
                                // An empty value in a READ reply is shown as ---, while an empty
                                // value in a WRITE reply stays empty.
                                if (childNode.InnerText.Trim() == "" && nodeDir.InnerText == "READ")
                                {
                                    retValue.Response = "---";
                                }
                                else
                                {
                                    retValue.Response = childNode.InnerText.Trim();
                                }
                                break;
                            }
                            else if (childNode.Name == "str")
                            {
                                retValue.OK = true;
                                if (childNode.InnerText.Trim() == "" && nodeDir.InnerText == "READ")
                                {
                                    retValue.Response = "---";
                                }
                                else if (nodeType.InnerText == "P_UNICODE")
                                {
                                    retValue.Response = Unicode2Text(childNode.InnerText);
                                }
                                else
                                {
                                    retValue.Response = childNode.InnerText.Trim();
                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any parse or lookup failure becomes a failed result carrying the exception
                    // message, instead of propagating to the caller.
                    retValue.OK = false;
                    retValue.Response = ex.Message;
                }
            }
            else if (CGICommandType == "PTZ")
            {
                retValue.OK = true;
            }
            else
            {
                retValue.OK = true;
            }

            return retValue;
        }

        /// <summary>
        /// Maps an RCP error code string to its symbolic name. Matching is exact and
        /// case-sensitive, so 0xFF, an upper-case variant such as 0xA0, or any unlisted code gives
        /// RCP_ERROR_UNKNOWN.
        /// </summary>
        private string GetErrorMessage(string sErrCode)
        {
            string sRetVal;

            switch (sErrCode)
            {
                case "0x00":
                    sRetVal = "RCP_OK";
                    break;
                case "0x10":
                    sRetVal = "RCP_ERROR_INVALID_VERSION";
                    break;
                case "0x20":
                    sRetVal = "RCP_ERROR_NOT_REGISTERED";
                    break;
                case "0x21":
                    sRetVal = "RCP_ERROR_INVALID_CLIENT_ID";
                    break;
                case "0x30":
                    sRetVal = "RCP_ERROR_INVALID_METHOD";
                    break;
                case "0x40":
                    sRetVal = "RCP_ERROR_INVALID_CMD";
                    break;
                case "0x50":
                    sRetVal = "RCP_ERROR_INVALID_ACCESS_TYPE";
                    break;
                case "0x60":
                    sRetVal = "RCP_ERROR_INVALID_DATA_TYPE";
                    break;
                case "0x70":
                    sRetVal = "RCP_ERROR_WRITE_ERROR";
                    break;
                case "0x80":
                    sRetVal = "RCP_ERROR_PACKET_SIZE";
                    break;
                case "0x90":
                    sRetVal = "RCP_ERROR_READ_NOT_SUPPORTED";
                    break;
                case "0xa0":
                    sRetVal = "RCP_ERROR_INVALID_AUTH_LEVEL";
                    break;
                case "0xb0":
                    sRetVal = "RCP_ERROR_INVAILD_SESSION_ID";
                    break;
                case "0xc0":
                    sRetVal = "RCP_ERROR_TRY_LATER";
                    break;
                case "0xFF":
                default:
                    sRetVal = "RCP_ERROR_UNKNOWN";
                    break;
            }

            return sRetVal;
        }

        /// <summary>
        /// Decodes text written as 3-character hex fields, two fields per UTF-16 code unit. Leading
        /// spaces are skipped one at a time, each 6-character group yields a high and a low byte,
        /// and the bytes are decoded as big-endian UTF-16. For example, "00 41 00 42 " gives bytes
        /// 00 41 00 42 and the text AB. A tail shorter than 6 characters is ignored, and a field
        /// that is not hex throws FormatException.
        /// </summary>
        private string Unicode2Text(string sUnicode)
        {
            string sRetVal = "";
            byte b0, b1;
            Encoding encoding;
            System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();

            while (sUnicode.Length >= 6)
            {                
                if (sUnicode.StartsWith(" "))
                {
                    sUnicode = sUnicode.Substring(1);
                    continue;
                }
                else
                {
                    b0 = byte.Parse(sUnicode.Substring(0, 3).Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                    b1 = byte.Parse(sUnicode.Substring(3, 3).Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                    bytes.Add(b0);
                    bytes.Add(b1);

                    sUnicode = sUnicode.Substring(6);
                }
            }

            // With no bytes collected, the result stays an empty string.
            if (bytes.Count > 0)
            {
                encoding = new UnicodeEncoding(true, false, false);
                sRetVal = encoding.GetString(bytes.ToArray());
            }

            // Removes a single trailing NUL terminator; any NULs before it stay in the text.
            if (sRetVal.EndsWith("\0"))
            {
                sRetVal = sRetVal.Substring(0, sRetVal.Length - 1);
            }

            return sRetVal;
        }

        /// <summary>
        /// Encodes text as the uppercase hex of its big-endian UTF-16 bytes, optionally prefixed
        /// with 0x and followed by 0000 as a NUL terminator. For example, "Aé" gives bytes 00 41 00
        /// E9, so with both options on the result is 0x004100E90000.
        /// </summary>
        private string Text2Unicode(string sText, bool bHexPrefix, bool bNullTermination)
        {
            string sRetVal = "";
            Encoding encoding;

            if (bHexPrefix)
            {
                sRetVal += "0x";
            }

            encoding = new UnicodeEncoding(true, false, false);
            byte[] bytes = encoding.GetBytes(sText);

            foreach (byte b in bytes)
            {
                sRetVal += b.ToString("X2");
            }

            if (bNullTermination)
            {
                sRetVal += "0000";
            }
            
            return sRetVal;
        }
    }
}
