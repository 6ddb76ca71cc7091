using System;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// This is a COM server interface, which gives other applications access to
	/// the underlying members of the object.
	/// </summary>
	[Guid("26c5a78a-e212-4c55-ab67-ced6a39e0b61"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IStringComArray
	{
		/// <summary>
		/// Count comes first so a COM client can bound its loop before indexing.
		/// </summary>
		[DispId(1)]
		int Count();

		/// <summary>
		/// An indexer with a dispatch id lets script clients read and write items by position.
		/// </summary>
		[DispId(2)]
		string this[int i] { get; set; }
	}
}
