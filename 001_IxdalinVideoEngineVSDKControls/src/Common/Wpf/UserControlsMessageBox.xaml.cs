using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using Ixdalin.VideoSDK;
using Ixdalin.VideoEngine.VSDKControls.Common;

namespace Ixdalin.VideoEngine.VSDKControls.Common.Wpf
{
}
