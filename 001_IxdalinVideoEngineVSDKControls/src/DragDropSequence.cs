using System;
using System.Collections.Generic;
using System.Xml;

namespace Ixdalin.VideoEngine.VSDKControls
{
  /// <summary>
  /// <para>A class for the drag and drop sequence object.</para>
  /// <para>This describes the drag and drop object as dragged to a sequence.</para>
  /// </summary>

  internal class DragDropSequence
  {
    // Private member variables

    // The sequence's name
    private string  _sDisplayName;

    // The sequence's ID
    private string  _sId;

    // The collection of steps in this sequence
    private SortedList<int, DragDropSequenceStep> _steps;


    // Exposed protected constructor

    /// <summary>
    /// VSDKExplorer drag and drop sequence object constructor.
    /// </summary>

    protected DragDropSequence()
    {
      _steps = new SortedList<int, DragDropSequenceStep>();
    }


    // Exposed internal constructors

    /// <summary>
    /// VSDKExplorer drag and drop sequence object constructor.
    /// </summary>

    internal DragDropSequence(System.Xml.XmlElement xml, Dictionary<string, DragDropCamera> allCameras) : this()
    {
      _sDisplayName = DecoderDragDropObject.GetXmlAttribute(xml, "DisplayName", "Sequence");
      _sId = DecoderDragDropObject.GetXmlAttribute(xml, "Id", "");

      // Create namespace manager and search nodes
      XmlNamespaceManager nameSpaceManager = new XmlNamespaceManager(xml.OwnerDocument.NameTable);
      // Step elements sit in the sequence element's own namespace, so the prefix "pf" is bound to
      // that URI for the XPath query to match them.
      nameSpaceManager.AddNamespace("pf", xml.NamespaceURI);  // Add the unnamed namespace
      XmlNodeList nodes = xml.SelectNodes("pf:Step", nameSpaceManager);

      // Iterate through all children steps
      foreach (XmlNode node in nodes)
      {
        // A missing or zero StepNumber skips the step. The sorted list keeps steps in ascending
        // number order, not in document order.
        int i = DecoderDragDropObject.GetXmlAttribute((System.Xml.XmlElement)node, "StepNumber", 0);
        if (i != 0)
        {
          try
          {
            // A failing step constructor or a duplicate step number (Add throws on an existing
            // key) drops only this step; the first step with a given number wins.
            _steps.Add(i, new DragDropSequenceStep((System.Xml.XmlElement)node, allCameras));
          }
          catch (System.Exception)
          {
            // Reference to step not valid. We have to ignore this step.
          }
        }
      }
      // Only throws once every step has been dropped, so a sequence that is returned always has at
      // least one step.
      if (_steps.Count == 0)
      {
        throw new System.ArgumentException("The sequence contains no (valid) steps.");
      }
    }


    // Exposed members

    internal SortedList<int, DragDropSequenceStep> Steps
    {
      get { return _steps; }
    }
  }
}
