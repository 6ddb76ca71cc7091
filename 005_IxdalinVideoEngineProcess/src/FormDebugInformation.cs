using System;
using System.Windows.Forms;

namespace Ixdalin.VideoEngine.Process
{
  /// <summary>
  /// Debug form that lists the interprocess messages received.
  /// </summary>
  public class FormDebugInformation : Form
  {
    private TextBox textBoxMessages;

    /// <summary>
    /// Initializes a new instance of the <see cref="FormDebugInformation"/> class.
    /// </summary>
    public FormDebugInformation()
    {
      textBoxMessages = new TextBox();
      textBoxMessages.Multiline = true;
      textBoxMessages.ReadOnly = true;
      textBoxMessages.ScrollBars = ScrollBars.Both;
      textBoxMessages.Dock = DockStyle.Fill;
      Controls.Add(textBoxMessages);
      Text = "Debug Information";
    }

    /// <summary>
    /// Appends a received message.
    /// </summary>
    /// <param name="message">The message.</param>
    public void MessageReceived(string message)
    {
      textBoxMessages.AppendText(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message + Environment.NewLine);
    }
  }
}
