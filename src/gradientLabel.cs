/*
 * A Label that paints its own background as a vertical gradient, BeginColor at the top and
 * EndColor at the bottom, then draws its text left-aligned, near the vertical middle and trimmed
 * with an ellipsis. Both colours start as black.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Panes
{
    class gradientLabel : Label
    {
        private Color beginColor = Color.Black;
        private Color endColor = Color.Black;

        public gradientLabel()
        {
            
        }

        public Color BeginColor
        {
            get { return this.beginColor; }
            set { this.beginColor = value; }
        }

        public Color EndColor
        {
            get { return this.endColor; }
            set { this.endColor = value; }
        }

        /// <summary>
        /// The gradient brush, text brush and string format are created for each paint and disposed
        /// before the method returns.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            System.Drawing.Drawing2D.LinearGradientBrush b =
                new System.Drawing.Drawing2D.LinearGradientBrush
                    (new Point(0, 0), new Point(0, this.Height), beginColor, endColor);

            Rectangle br = new Rectangle(0, 0, Width, Height);
            e.Graphics.FillRectangle(b, br);
            b.Dispose();

            SolidBrush tb = new SolidBrush(this.ForeColor);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.Trimming = StringTrimming.EllipsisCharacter;

            // The text top sits half a font height above the middle; a 20-high label with a
            // 13-pixel font starts the text at y 4, using integer division.
            RectangleF tbr = new RectangleF(0, this.Height / 2 - this.Font.Height / 2, this.Width, this.Height);

            e.Graphics.DrawString(this.Text, this.Font, tb, tbr, format);
            tb.Dispose();
            format.Dispose();

        }
    }
}
