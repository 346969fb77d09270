/*
 * Screen coordinates plus action code and sleep time per step.
 */
namespace UploadVisitor.Model
{
    class LocalPoint
    {
        public int X;
        public int Y;
        public int action;
        public int sleepTime;
    }
}
