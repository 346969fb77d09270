/*
 * Holds Windows message identifiers for mouse buttons, mouse movement, keys, characters, paste and
 * getting or setting text. Also holds the GetWindow codes for first child and next sibling.
 */
namespace Win32
{
    internal class Win32Msg
    {
        public const uint WM_LBUTTONDOWN = 0x0201;
        public const uint WM_LBUTTONUP = 0x0202;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_PASTE = 0x0302;
        public const int WM_CHAR = 0x0102;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int GW_CHILD = 5;
        public const int GW_HWNDNEXT = 2;
        public const int WM_SETTEXT = 0x000C;
        public const int WM_GETTEXT = 0x000D;
    }
}
