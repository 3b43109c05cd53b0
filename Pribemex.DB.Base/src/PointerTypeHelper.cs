/*
 * Low-level helpers for unmanaged text and memory: measuring a null-terminated character buffer,
 * overwriting a string's characters in place with '*', and freeing HGlobal memory.
 */
using System;
using System.Runtime.InteropServices;

namespace Pribemex.DB.Base
{
    public static class PointerTypeHelper
    {

        public unsafe static int GetLength(char *lpData) {
            // Counts characters up to the first '\0', so the buffer must contain one, or the loop
            // reads past its end.
            int len = 0;
            while (lpData[len]!=Char.MinValue) {
                len++;
            }
            return len;
        }

        /// <summary>
        /// To erase string value from the memory....
        /// </summary>
        /// <param name="data"></param>
        public unsafe static void ClearData(string data) {
            if (!string.IsNullOrWhiteSpace(data)) {
                fixed (char* p = data)
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        p[i] = '*';
                    }
                }
            }
        }

        public static void FreeHGlobal(nint pData)
        {
            // A zero pointer is ignored, so passing a handle that was never allocated does
            // nothing.
            if (pData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pData);
            }
        }
    }
}
