using System;
using System.Xml;

namespace Ixdalin.VideoEngine.VSDKControls
{
  /// <summary>
  /// <para>A class for the drag and drop camera object.</para>
  /// <para>This describes the drag and drop object as dragged to a sequence.</para>
  /// </summary>

  internal class DragDropCamera
  {
    // Private member variables

    // contains the encoder to which this camera belongs
    private DragDropEncoder _encoder;

    // contains the number of this camera input at the encoder
    private int     _iInput;

    // the display name of the camera
    private string  _sDisplayName;

    // contains the number of this camera's stream to be displayed
    private int     _iStream;

    // Contains the 'logical number' used by some encoders to switch cameras.
    private int     _iLogicalNo;


    // Exposed protected constructor

    /// <summary>
    /// VSDKExplorer drag and drop camera object constructor.
    /// </summary>

    protected DragDropCamera()
    {
      _encoder = null;
    }


    // Exposed internal constructors

    /// <summary>
    /// VSDKExplorer drag and drop camera object constructor.
    /// </summary>

    internal DragDropCamera(DragDropEncoder encoder, System.Xml.XmlElement xml) : this()
    {
      // Checked before anything is read, so a camera whose encoder reference did not resolve is
      // rejected with the unresolved EncoderIdRef in the message.
      if (encoder == null)
      {
        throw new System.ArgumentNullException("encoder", 
          string.Format("Encoder with the reference id '{0}' not found.",
            DecoderDragDropObject.GetXmlAttribute(xml, "EncoderIdRef", "")));
      }
      _encoder = encoder;
      _iInput = DecoderDragDropObject.GetXmlAttribute(xml, "InputNumber", 0);
      // An input number of 0 means the attribute is missing, so a camera without one cannot be
      // built and the caller gets an exception.
      if (_iInput == 0)
      {
        throw new System.ArgumentException(string.Format("No input specified for the camera '{0}'.",
          DecoderDragDropObject.GetXmlAttribute(xml, "Id", "")));
      }
      // When no display name is given it falls back to the input number, so input 3 shows as
      // "Camera 3".
      _sDisplayName = DecoderDragDropObject.GetXmlAttribute(xml, "DisplayName", string.Format("Camera {0}", _iInput));
      // Stream numbering starts at 1, which is the default when the attribute is missing.
      _iStream = DecoderDragDropObject.GetXmlAttribute(xml, "StreamNumber", 1);
      _iLogicalNo = DecoderDragDropObject.GetXmlAttribute(xml, "LogicalNumber", 0);
    }


    // Exposed members

    internal string ConnectionString
    {
      // Reads through to the owning encoder each time; _encoder is never null after the public
      // constructor has run.
      get { return _encoder.ConnectionString; }
    }
    internal int Input
    {
      get { return _iInput; }
    }
    internal string DisplayName
    {
      get { return _sDisplayName; }
    }
    internal int Stream
    {
      get { return _iStream; }
    }
    internal int LogicalNo
    {
      get { return _iLogicalNo; }
    }
  }
}
