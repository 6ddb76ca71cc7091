/*
 * Flag values named after the Win32 SW_ scroll options, combinable with OR.
 */
namespace Microsoft.Win32
{
	public enum ScrollFlags  
	{
		SW_SCROLLCHILDREN = 0x0001,
		SW_INVALIDATE     = 0x0002,
		SW_ERASE          = 0x0004,
		SW_SMOOTHSCROLL   = 0x0010, // Win2K
	}
}
