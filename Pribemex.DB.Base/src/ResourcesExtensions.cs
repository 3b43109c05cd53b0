/*
 * Looks up localized text by key through the native pbresource.dll. It returns an empty string
 * when the library or entry point is missing, when a call throws, or when the key yields a zero
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Pribemex.DB.Base 
{
    public static class ResourcesExtensions
    {
        #region 外部方法...
        [DllImport("pbresource.dll")]
        private static extern nint LoadTextWithKey([MarshalAs(UnmanagedType.LPWStr)] string key);
        [DllImport("pbresource.dll")]
        private static extern bool InitResourceModule();
        #endregion

        #region MyRegion

        public static string GetText(string textKey)
        {
            try
            {
                // The native module is initialised again on every lookup, before the key is read.
                InitResourceModule();//init module;
                var result = LoadTextWithKey(textKey);
                if(result!=IntPtr.Zero)
                    return Marshal.PtrToStringAuto(result)??string.Empty;
            }
            catch
            {
            }
            return string.Empty;
        }
        #endregion
    }
}
