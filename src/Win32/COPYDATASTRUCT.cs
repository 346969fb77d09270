/*
 * Win32 COPYDATASTRUCT layout: a tag, a byte count and a data pointer.
 */
using System;
using System.Security.Cryptography;


namespace Win32
{
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public Int32 cbData;
        public IntPtr lpData;
    }
}
