/*
 * Code-behind class for a XAML resource dictionary, with an empty constructor and no members of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Ixdalin.VideoEngine.VSDKControls.Common
{
    /// <summary>
    /// Interaction logic for CommonViewResources.xaml
    /// </summary>
    public partial class CommonViewResources : ResourceDictionary
    {
        public CommonViewResources()
        {
        }
    }
}
