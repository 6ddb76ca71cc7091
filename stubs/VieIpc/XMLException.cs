// Stand-in for the product's VieIpc library (not in this tree): the exception formatter that 005 logs with.
using System;
using System.Xml.Linq;

namespace Ixdalin.VideoEngine.VieIpc
{
  /// <summary>
  /// An exception as XML text: type, message, stack trace and inner exceptions.
  /// </summary>
  public class XMLException
  {
    private readonly Exception _exception;

    public XMLException(Exception exception)
    {
      _exception = exception;
    }

    public override string ToString()
    {
      return ToXml(_exception).ToString();
    }

    private static XElement ToXml(Exception ex)
    {
      XElement element = new XElement("Exception",
        new XAttribute("Type", ex.GetType().FullName),
        new XElement("Message", ex.Message),
        new XElement("StackTrace", ex.StackTrace ?? ""));
      if (ex.InnerException != null)
      {
        element.Add(new XElement("InnerException", ToXml(ex.InnerException)));
      }
      return element;
    }
  }
}
