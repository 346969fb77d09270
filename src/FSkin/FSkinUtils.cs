/*
 * Static drawing helpers for the skinned controls. They build rounded-rectangle GraphicsPaths in
 * three variants and map an alignment plus a right-to-left flag to TextFormatFlags. Each path is a
 * new object that the caller must dispose, as FSkinLabel does.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FSkin
{
    internal class FSkinUtils
    {
        /// <summary>
        /// 获取圆角矩形(rectangle + radius)
        /// </summary>
        /// <param name="rectangle">矩形</param>
        /// <param name="r">圆角半径</param>
        /// <returns></returns>
        public static GraphicsPath GetRoundRectangle(Rectangle rectangle, int r)
        {
            // l is the side of the square that bounds each corner arc, so each arc has radius r.
            int l = 2 * r;

            GraphicsPath gp = new GraphicsPath();

            // Traces the outline clockwise: a straight edge, then the corner arc that follows it.
            // GDI+ angles run clockwise from the positive x-axis, so the corners start at 270, 0,
            // 90 and 180. For rectangle (0,0,99,29) with r=5, the top edge runs from (5,0) to
            // (94,0), and the top-right arc sits in the box (89,0,10,10).
            gp.AddLine(new Point(rectangle.X + r, rectangle.Y), new Point(rectangle.Right - r, rectangle.Y));
            gp.AddArc(rectangle.Right - l, rectangle.Y, l, l, 270, 90);

            gp.AddLine(new Point(rectangle.Right, rectangle.Y + r), new Point(rectangle.Right, rectangle.Bottom - r));
            gp.AddArc(new Rectangle(rectangle.Right - l, rectangle.Bottom - l, l, l), 0, 90);

            gp.AddLine(new Point(rectangle.Right - r, rectangle.Bottom), new Point(rectangle.X + r, rectangle.Bottom));
            gp.AddArc(new Rectangle(rectangle.X, rectangle.Bottom - l, l, l), 90, 90);

            gp.AddLine(new Point(rectangle.X, rectangle.Bottom - r), new Point(rectangle.X, rectangle.Y + r));
            gp.AddArc(new Rectangle(rectangle.X, rectangle.Y, l, l), 180, 90);

            return gp;
        }

        /// <summary>
        /// Same outline as GetRoundRectangle, but the right and bottom edges are pulled in by one
        /// pixel, so the shape lies one pixel inside Right and Bottom.
        /// </summary>
        public static GraphicsPath GetInnerRound(Rectangle rectangle, int r)
        {
            int l = 2 * r;
            GraphicsPath gp = new GraphicsPath();
            gp.AddLine(new Point(rectangle.X + r, rectangle.Y), new Point(rectangle.Right - r - 1, rectangle.Y));
            gp.AddArc(rectangle.Right - l - 1, rectangle.Y, l, l, 270, 90);

            gp.AddLine(new Point(rectangle.Right - 1, rectangle.Y + r), new Point(rectangle.Right - 1, rectangle.Bottom - r - 1));
            gp.AddArc(new Rectangle(rectangle.Right - l - 1, rectangle.Bottom - l - 1, l, l), 0, 90);

            gp.AddLine(new Point(rectangle.Right - r - 1, rectangle.Bottom - 1), new Point(rectangle.X + r, rectangle.Bottom - 1));
            gp.AddArc(new Rectangle(rectangle.X, rectangle.Bottom - l - 1, l, l), 90, 90);

            gp.AddLine(new Point(rectangle.X, rectangle.Bottom - r - 1), new Point(rectangle.X, rectangle.Y + r));
            gp.AddArc(new Rectangle(rectangle.X, rectangle.Y, l, l), 180, 90);

            return gp;
        }

        /// <summary>
        /// 获取圆角矩形(x,y,width,height+radius)
        /// </summary>
        /// <param name="x">X轴坐标</param>
        /// <param name="y">Y轴坐标</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="radius">圆角半径</param>
        /// <returns></returns>
        public static GraphicsPath DrawRoundRect(int x, int y, int width, int height, int radius)
        {
            int l = radius * 2;
            GraphicsPath gp = new GraphicsPath();

            // Adds only the four corner arcs. GraphicsPath joins consecutive arcs with straight
            // lines, and CloseAllFigures adds the final left edge. The shape spans x to x + width
            // with no one-pixel inset.
            gp.AddArc(x, y, l, l, 180, 90);
            gp.AddArc(x + width - l, y, l, l, 270, 90);
            gp.AddArc(x + width - l, y + height - l, l, l, 0, 90);
            gp.AddArc(x, y + height - l, l, l, 90, 90);
            gp.CloseAllFigures();

            return gp;
        }

        public static GraphicsPath DrawRoundRect(Rectangle rectangle, int radius)
        {
            return DrawRoundRect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, radius);
        }

        /// <summary>
        /// 获取对齐格式
        /// </summary>
        /// <param name="alignment">对齐</param>
        /// <param name="rightToleft">方向类型</param>
        /// <returns></returns>
        public static TextFormatFlags GetTextFormatFlags(System.Windows.Forms.HorizontalAlignment alignment, bool rightToleft)
        {
            // Every result is single-line, and every alignment case adds VerticalCenter.
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.WordBreak;

            if (rightToleft)
                flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;

            switch (alignment)
            {
                case System.Windows.Forms.HorizontalAlignment.Center:
                    flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;
                case System.Windows.Forms.HorizontalAlignment.Left:
                    // Left needs no horizontal flag because TextFormatFlags.Left is zero.
                    flags |= TextFormatFlags.VerticalCenter;
                    break;
                case System.Windows.Forms.HorizontalAlignment.Right:
                    flags |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                    break;
            }

            return flags;
        }
    }
}
