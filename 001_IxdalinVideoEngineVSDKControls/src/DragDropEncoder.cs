/*
 * Reads one encoder's connection string from a drag-and-drop Encoder element, and rejects the
 * element when that attribute is missing or empty.
 */
using System;
using System.Xml;

namespace Ixdalin.VideoEngine.VSDKControls
{
	class DragDropEncoder
	{
		#region Fields

		private String _sConnectionString;

		#endregion

		#region Constructor

		internal DragDropEncoder(XmlElement xml)
		{
			_sConnectionString = DecoderDragDropObject.GetXmlAttribute(xml, "EncoderConnectionString", null);
			if (_sConnectionString == null)
				throw new ArgumentException("The connection string is missing");

			if (_sConnectionString.Contains("://"))
			{
				_sConnectionString = _sConnectionString.Substring(_sConnectionString.IndexOf("://") + 3);
			}
		}

		#endregion

		#region Public properties

		internal String ConnectionString
		{
			get
			{
				return _sConnectionString;
			}
		}

		#endregion
	}
}
