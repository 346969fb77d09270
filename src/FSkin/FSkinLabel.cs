/*
 * Turns a Label into an owner-drawn control. When Border is set, it strokes a rounded outline
 * built by FSkinUtils. It then draws the text in gray, shortened with "..." until it fits, and
 * aligned by HTextAlign and RightToLeft. Setting Radius, BorderColor or Border calls Invalidate,
 * so the next paint shows the change.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FSkin
{
    public class FSkinLabel : Label
    {
        private bool _border;
        private int _radius = 1;
        private Color _borderColor = Color.Black;

        /// <summary>
        /// Drives horizontal placement through FSkinUtils.GetTextFormatFlags and defaults to right
        /// alignment.
        /// </summary>
        [Browsable(true)]
        public System.Windows.Forms.HorizontalAlignment HTextAlign { get; set; } = System.Windows.Forms.HorizontalAlignment.Right;

        public FSkinLabel()
        {
            this.Font = new Font("微软雅黑", 9F);
        }

        #region Property
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public int Radius
        {
            get { return _radius; }
            set { _radius = value; Invalidate(); }
        }

        [Browsable(false)]
        public override BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        [Browsable(true)]
        public bool Border
        {
            get { return _border; }
            set
            {
                _border = value;
                Invalidate();
            }
        }
        #endregion Property

        #region Paint
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Width - 1 and Height - 1 keep the right and bottom strokes of the path inside the
            // client area, so they are not clipped.
            GraphicsPath frame = FSkinUtils.GetRoundRectangle(new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y, this.Width - 1, this.Height - 1), Radius);

            if (Border)
            {
                Pen borderPen = new Pen(BorderColor);
                g.DrawPath(borderPen, frame);
                borderPen.Dispose();
            }
            frame.Dispose();

            string text = Text;
            // Tries the longest prefix first and stops at the first that measures narrower than
            // the control. For "abcdef" that is too wide, it tries "abcdef", then "abcde...", then
            // "abcd...", and so on. If nothing fits, it ends at the first character plus "...".
            // Empty Text skips the loop.
            for (int i = Text.Length; i > 0; i--)
            {
                text = Text.Substring(0, i) + (i < Text.Length ? "..." : "");
                if (g.MeasureString(text, Font).Width < Width)
                    break;
            }            
            // The text is always drawn in gray, whatever ForeColor is.
            TextRenderer.DrawText(g, text, Font, ClientRectangle, Color.Gray, FSkinUtils.GetTextFormatFlags(HTextAlign, RightToLeft == RightToLeft.Yes));
           
        }
        #endregion paint
    }
}
