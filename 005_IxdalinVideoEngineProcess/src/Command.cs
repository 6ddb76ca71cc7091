using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;


namespace Ixdalin.VideoEngine.Process
{
  //////// ViePlus Commands ////////

  /// <summary>
  /// ViePlus 'Command' class.
  /// </summary>
  [Guid("5270A977-F6D4-437a-8296-4B1CF48248F3")]
  [ComVisible(true)]
  [ProgId("Command")]
  public class Command
  {
    /// <summary>
    /// XmlSerializer needs the public parameterless constructor. The XML uses the PascalCase names
    /// from XmlElement, while COM script sees the lowercase property names.
    /// </summary>
    private string _opcServerClass;
    private string _targetURL;
    private string _commandID;
    private bool _isSentByOperator;

    /// <summary>
    /// Initializes a new instance of the <see cref="Command"/> class.
    /// </summary>
    public Command()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Command"/> class.
    /// </summary>
    /// <param name="sOpcServerClass">The opc server class.</param>
    /// <param name="sTargetURL">The target URL.</param>
    /// <param name="sCommandID">The command ID.</param>
    /// <param name="bIsSentByOperator">true/false.</param>
    public Command(string sOpcServerClass, string sTargetURL, string sCommandID, bool bIsSentByOperator)
    {
      _opcServerClass = sOpcServerClass;
      _targetURL = sTargetURL;
      _commandID = sCommandID;
      _isSentByOperator = bIsSentByOperator;
    }

    /// <summary>
    /// Gets or sets the OPC server class.
    /// </summary>
    /// <value>The OPC server class.</value>
    [XmlElement("OpcServerClass")]
    public string opcServerClass
    {
      get { return _opcServerClass; }
      set { _opcServerClass = value; }
    }

    /// <summary>
    /// Gets or sets the target URL.
    /// </summary>
    /// <value>The target URL.</value>
    [XmlElement("TargetURL")]
    public string targetURL
    {
      get { return _targetURL; }
      set { _targetURL = value; }
    }

    /// <summary>
    /// Gets or sets the command ID.
    /// </summary>
    /// <value>The command ID.</value>
    [XmlElement("CommandID")]
    public string commandID
    {
      get { return _commandID; }
      set { _commandID = value; }
    }

    /// <summary>
    /// Gets or sets the command originator.
    /// </summary>
    /// <value>true/false.</value>
    [XmlElement("IsSentByOperator")]
    public bool isSentByOperator
    {
      // The element must hold xs:boolean text ("true", "false", "1" or "0"). Anything else fails
      // deserialization.
      get { return _isSentByOperator; }
      set { _isSentByOperator = value; }
    }
  }

  /// <summary>
  /// ViePlus 'Commands' class: the root of a BeforeExecuteCommand message, holding its commands.
  /// </summary>
  [ComVisible(true)]
  [XmlRoot("Commands")]
  public class Commands
  {
    private Command[] _commands;

    /// <summary>
    /// Gets or sets the commands.
    /// </summary>
    /// <value>The commands.</value>
    [XmlElement("Command")]
    public Command[] commands
    {
      get { return _commands; }
      set { _commands = value; }
    }
  }
}
