// Stand-in for IE's DOM interop assembly (Microsoft.mshtml): only the HTMLWindow2 type that 005 stores after
// navigation. Mono's WebBrowser has no IE DOM behind it.
namespace mshtml
{
  /// <summary>
  /// The page's DOM window.
  /// </summary>
  public interface HTMLWindow2
  {
  }
}
