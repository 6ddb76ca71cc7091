using System;
using System.Collections.Generic;
using System.Xml;

namespace Ixdalin.VideoEngine.VSDKControls
{
  /// <summary>
  /// <para>A class for the drag and drop sequence step object.</para>
  /// <para>This describes a single step of a drag and drop sequence.</para>
  /// </summary>

  internal class DragDropSequenceStep
  {
    // Private member variables

    // The camera dwell time
    private int _iDwellTime;

    // The collection of cameras in this step
    private SortedList<int, DragDropCamera> _actions;


    // Exposed protected constructor

    /// <summary>
    /// VSDKExplorer drag and drop sequence step object constructor.
    /// </summary>

    protected DragDropSequenceStep()
    {
      _actions = new SortedList<int, DragDropCamera>();
    }


    // Exposed internal constructors

    /// <summary>
    /// VSDKExplorer drag and drop sequence step object constructor.
    /// </summary>

    internal DragDropSequenceStep(System.Xml.XmlElement xml, Dictionary<string, DragDropCamera> allCameras) : this()
    {
      // A missing dwell time becomes 0 and is not checked here.
      _iDwellTime = DecoderDragDropObject.GetXmlAttribute(xml, "DwellTime", 0);

      // Create namespace manager and search nodes
      XmlNamespaceManager nameSpaceManager = new XmlNamespaceManager(xml.OwnerDocument.NameTable);
      nameSpaceManager.AddNamespace("pf", xml.NamespaceURI);  // Add the unnamed namespace
      XmlNodeList nodes = xml.SelectNodes("pf:Action", nameSpaceManager);

      // Iterate through all children actions
      foreach (XmlNode node in nodes)
      {
        int i = DecoderDragDropObject.GetXmlAttribute((System.Xml.XmlElement)node, "ActionNumber", 0);
        if (i != 0)
        {
          // A missing CameraIdRef gives an empty key, which the lookup below is expected to fail
          // on.
          string sId = DecoderDragDropObject.GetXmlAttribute((System.Xml.XmlElement)node, "CameraIdRef", "");
          try
          {
            // An unknown camera id (KeyNotFoundException) or a repeated action number drops only
            // that action.
            _actions.Add(i, allCameras[sId]);
          }
          catch (System.Exception)
          {
            // Reference to camera not valid. We have to ignore this action.
          }
        }
      }
      // This throw makes the sequence skip the whole step, and it guarantees Camera below always
      // has an entry.
      if (_actions.Count == 0)
      {
        throw new System.ArgumentException("The sequence step contains no (valid) actions (cameras).");
      }
    }


    // Exposed members

    internal int DwellTime
    {
      get { return _iDwellTime; }
    }
    internal DragDropCamera Camera
    {
      // Returns only the camera with the lowest action number; any further actions are kept but
      // not exposed.
      get { return _actions.Values[0]; }
    }
  }
}
