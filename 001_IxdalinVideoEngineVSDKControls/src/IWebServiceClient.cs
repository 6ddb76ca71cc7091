/*
 * Declares a COM-visible client for uploading, deleting and downloading files through pages of a
 * web service, whose base URL is read from WebServiceUrl.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoEngine.VSDKControls
{
	[Guid("26c5a78a-e212-4c55-ab67-ced6a39e0b67"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWebServiceClient
	{
		// methods

		[DispId(100)]
		string UploadFile(string sWebServicePage, string sFile);

		[DispId(101)]
		string DeleteFile(string sWebServicePage, string sParamName, string sFile);

		[DispId(102)]
		void DownloadImage(string sWebServicePage, string sFile);

		// properties

		[DispId(1)]
		string WebServiceUrl();
	}
}
