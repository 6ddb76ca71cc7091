/*
 * Before the class is first used, its static constructor creates a Core object and sets a fixed
 * value through that object's ISecurityProperties interface. Any exception there, including a
 * failed cast, is swallowed.
 */
using System;
using Ixdalin.VideoSDK;

namespace Ixdalin.VideoEngine.VSDKControls.Common
{
    public class VDSDKCore
    {
        static VDSDKCore()
        {
            SetSecurityProperties();
        }

        private static void SetSecurityProperties()
        {
            try
            {
                Core core = new CoreClass();
                Ixdalin.VideoSDK.GCALib.ISecurityProperties securityProps = (Ixdalin.VideoSDK.GCALib.ISecurityProperties)core;

                securityProps.SecurityProperties = 0x37; //set to 55
            }
            catch (Exception)
            {
            }
        }
    }
}
