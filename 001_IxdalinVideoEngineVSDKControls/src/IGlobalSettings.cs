/*
 * Exposes a single global value, the language, to COM clients through IDispatch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.CameoLib;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoEngine.VSDKControls.Common;
using Ixdalin.VideoEngine.VSDKControls.Common.Wpf;


namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Its one getter uses dispatch ID 1, which late-bound clients depend on.
	/// </summary>
	[Guid("26c5a78a-e212-4c55-ab67-ced6a39e0b66"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IGlobalSettings
	{
		[DispId(1)]
		string Language();
	}
}
