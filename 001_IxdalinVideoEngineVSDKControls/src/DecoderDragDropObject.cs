/*
 * Parses the XML text dropped onto a decoder cameo into encoders, cameras and an optional
 * sequence. The root element names the data format and carries version attributes. Its single
 * Content element must hold one EncoderList, one CameraList and at most one Sequence, all in the
 * root's namespace. Individual encoders, cameras or a sequence that fail to parse are dropped
 * silently. The whole object is rejected with ArgumentException when no encoder or camera
 * survives, or when several cameras remain without a sequence.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Ixdalin.VideoEngine.VSDKControls
{
	internal class DecoderDragDropObject
	{
		#region Fields

		private ClipboardDataFormat _dataFormat;
		private int _iMajorVersion;
		private int _iMinorVersion;
		private Dictionary<String, DragDropEncoder> _encoders;
		private Dictionary<String, DragDropCamera> _cameras;
		private DragDropSequence _sequence;

		#endregion

		#region Constructor

		protected DecoderDragDropObject()
		{
			_dataFormat = ClipboardDataFormat.Unknown;
			_encoders = new Dictionary<String, DragDropEncoder>();
			_cameras = new Dictionary<String, DragDropCamera>();
			_sequence = null;
		}

		internal DecoderDragDropObject(String sXml)
			: this()
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(sXml);
			XmlNamespaceManager xnm = new XmlNamespaceManager(xml.NameTable);
			// Child lookups use the 'pf' prefix bound to the root's namespace, so XPath matches
			// elements that inherit a default namespace.
			xnm.AddNamespace("pf", xml.DocumentElement.NamespaceURI);

			XmlElement xelClipboadrFormat = xml.DocumentElement;
			try
			{
				// An unknown root name leaves the format at Unknown rather than failing.
				_dataFormat = (ClipboardDataFormat)Enum.Parse(typeof(ClipboardDataFormat), xelClipboadrFormat.Name);
			}
			catch (Exception)
			{ }
			// Missing or non-numeric versions read as 0.
			_iMajorVersion = GetXmlAttribute(xelClipboadrFormat, "DataFormatMajorVersion", 0);
			_iMinorVersion = GetXmlAttribute(xelClipboadrFormat, "DataFormatMinorVersion", 0);

			// Content is searched by tag name anywhere in the document, so exactly one such
			// element must exist.
			XmlNodeList xnlContent = xml.GetElementsByTagName("Content");
			if (xnlContent.Count != 1)
				throw new ArgumentException("'Content' element is missing");

			XmlNodeList xnlEncoderList = xnlContent[0].SelectNodes("pf:EncoderList", xnm);
			XmlNodeList xnlCameraList = xnlContent[0].SelectNodes("pf:CameraList", xnm);
			XmlNodeList xnlSequence = xnlContent[0].SelectNodes("pf:Sequence", xnm);
			if (xnlEncoderList.Count != 1 || xnlCameraList.Count != 1 || xnlSequence.Count > 1)
				throw new ArgumentException("Invalid number of 'EncoderList', 'CameraList' or 'Sequence' elements");

			DragDropEncoder ddEncoder;
			String sEncoderId;
			// Encoders without an Id are skipped. A duplicate Id makes Add throw, and since that
			// is swallowed the first one wins; an encoder whose constructor throws is skipped too.
			foreach (XmlNode xnEncoder in xnlEncoderList[0].SelectNodes("pf:Encoder", xnm))
			{
				sEncoderId = GetXmlAttribute((XmlElement)xnEncoder, "Id", "");
				if (sEncoderId == "")
					continue;
				try
				{
					_encoders.Add(sEncoderId, new DragDropEncoder((XmlElement)xnEncoder));
				}
				catch (Exception)
				{ }
			}

			if (_encoders.Count == 0)
				throw new ArgumentException("No (valid) encoders specified.");

			String sCameraId;
			foreach (XmlNode xnCamera in xnlCameraList[0].SelectNodes("pf:Camera", xnm))
			{
				sCameraId = GetXmlAttribute((XmlElement)xnCamera, "Id", "");
				if (sCameraId == "")
					continue;
				// An EncoderIdRef that matches no kept encoder makes the indexer throw
				// KeyNotFoundException, so that camera is dropped.
				sEncoderId = GetXmlAttribute((XmlElement)xnCamera, "EncoderIdRef", "");
				try
				{
					_cameras.Add(sCameraId, new DragDropCamera(_encoders[sEncoderId], (XmlElement)xnCamera));
				}
				catch (Exception)
				{
				}
			}

			if (_cameras.Count == 0)
				throw new ArgumentException("No (valid) cameras specified.");

			if (xnlSequence.Count == 1)
			{
				try
				{
					// The sequence receives the kept cameras; if it fails to build, the object is
					// accepted only when a single camera remains.
					_sequence = new DragDropSequence((XmlElement)xnlSequence[0], _cameras);
				}
				catch (Exception)
				{
				}
			}

			// Example: two valid cameras and a Sequence that throws leave _sequence null with
			// Count 2, so the drop is rejected.
			if (_sequence == null && _cameras.Count > 1)
				throw new ArgumentException("More than 1 cameras defined without defining a sequence.");
		}

		#endregion

		#region Public properties

		internal DragDropCamera Camera
		{
			get
			{
				// Exactly one of Camera and Sequence is non-null. With no sequence, the
				// constructor left exactly one camera, which the loop returns on its first pass.
				if (_sequence != null)
					return null;

				foreach (string sCameraId in _cameras.Keys)
					return _cameras[sCameraId];

				return null;
			}
		}

		internal DragDropSequence Sequence
		{
			get
			{
				return _sequence;
			}
		}

		#endregion

		#region Local helpers

		internal static String GetXmlAttribute(XmlElement xml, String sAttributeName, String sDefaultValue)
		{
			String sValue = xml.GetAttribute(sAttributeName);
			// XmlElement.GetAttribute returns an empty string for a missing attribute, so missing
			// and empty attributes both yield the default.
			if (sValue == "")
			{
				sValue = sDefaultValue;
			}

			return sValue;
		}

		internal static int GetXmlAttribute(XmlElement xml, String sAttributeName, int iDefaultValue)
		{
			int iValue = iDefaultValue;

			String sString = xml.GetAttribute(sAttributeName);
			try
			{
				// Convert throws on empty or non-numeric text such as "abc", which leaves the
				// default; "12" gives 12.
				iValue = Convert.ToInt32(sString);
			}
			catch (Exception)
			{
			}
			return iValue;
		}

		#endregion
	}
}
