/*
 * Draws a text line horizontally centered in the owning view, using the owner's scroll font and
 * fore color; its height is that font's height.
 */
#pragma warning disable 109

namespace BuildNotifier {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal class CenteredLabel : TextLine {
        public override int Height { get { return this.Owner.ScrollFont.Height; } }
        public override void Paint(System.Drawing.Graphics graphics, int y) {
            var cb = graphics.MeasureString(this.LineText, this.Owner.ScrollFont).Width;
            // E.g. owner width 300 and text width 120 give cx = (300 - 120) / 2 = 90.
            var cx = (this.Owner.Size.Width - cb) / 2;
            graphics.DrawString(this.LineText, this.Owner.ScrollFont, new System.Drawing.SolidBrush(this.Owner.ForeColor), new System.Drawing.PointF(cx, y));
        }

        public CenteredLabel(CreditsView owner, string text) : 
                base(owner, text) {
        }
    }
}
