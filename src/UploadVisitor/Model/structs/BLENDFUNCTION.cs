/*
 * Four one-byte fields, sequential and packed, matching Win32 BLENDFUNCTION layout.
 */
using System.Runtime.InteropServices;

namespace UploadVisitor.Model.structs
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BLENDFUNCTION
    {
        public byte BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat;
    }
}
