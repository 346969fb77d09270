/*
 * Mutable pair of 32-bit integer coordinates x and y.
 */
namespace UploadVisitor.Model.structs
{
    public struct Point32
    {
        public Point32(int x, int y)
        {
            this.x = x; this.y = y;
        }

        public int x;
        public int y;
    }
}
