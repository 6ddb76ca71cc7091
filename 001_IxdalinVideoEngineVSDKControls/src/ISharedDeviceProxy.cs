/*
 * Describes a device connection that can be shared, reporting its address, identity, whether it
 * may be shared and a reference count.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;

using Ixdalin.VideoSDK;

namespace Ixdalin.VideoEngine.VSDKControls
{
	[Guid("26c5a78a-e212-4c55-ab67-ced6a39e0b63"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISharedDeviceProxy
	{
		[DispId(1)]
		string ProgID();

		[DispId(2)]
		string ConnectionString();

		[DispId(3)]
		string IP();

		[DispId(4)]
		bool IsShareable();

		[DispId(5)]
		string UniqueID();

		[DispId(6)]
		int RefCount();
	}
}
