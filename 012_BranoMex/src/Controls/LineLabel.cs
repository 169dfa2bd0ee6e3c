/*
 * A label that draws an etched horizontal rule after its text. OnPaint measures the text, then
 * draws a dark line and a light line one pixel below it. They run from the text's end plus Offset
 * to Right, at half the text's height. Changing Offset repaints the label.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
 
namespace Controls
{
	public class LineLabel : Label
	{
		private int offset = 10;
		#region Controls
		private System.ComponentModel.Container components = null;
		#endregion
		
		#region Constructor
		public LineLabel()
		{
			InitializeComponent();
		}
 
		private void InitializeComponent() {
			this.Name = "LineLabel";
		}
 
		/// <summary>
		/// Invalidate makes the new gap appear on the next paint.
		/// </summary>
		private void SetOffset(int value)
		{
			offset = value;
			Invalidate();
		}
		#endregion
		
		#region Locals
		public int Offset {
			get { return offset; }
			set { SetOffset(value);}
		}
		#endregion
 
		#region Dispose
		//clean up any resources being used
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			
			base.Dispose(disposing);
		}
		#endregion
		
		#region Paint
 
		protected override void OnPaint(PaintEventArgs e)
		{
			// Get the width of the text
			StringFormat format = new StringFormat();
			// Measures the whole text as one character range, so regions[0] holds its bounds.
			CharacterRange[] ranges = new CharacterRange[] {new CharacterRange(0, this.Text.Length)};
			format.SetMeasurableCharacterRanges(ranges);
			Region[] regions = e.Graphics.MeasureCharacterRanges(this.Text, this.Font, this.ClientRectangle, format);
			RectangleF bounds = regions[0].GetBounds(e.Graphics);
			// For text 60 wide and 14 high with offset 10, the lines start at x=70, at y=7 and
			// y=8.
			float lineStart = bounds.Width + offset;
			float lineY = bounds.Height / 2;
			Pen pen = new Pen(SystemColors.ControlDark);
			try
			{
				e.Graphics.DrawLine(pen, lineStart, lineY, this.Right, lineY);
			}
			finally
			{
				pen.Dispose();
			}
			pen = new Pen(SystemColors.ControlLightLight);
			try
			{
				e.Graphics.DrawLine(pen, lineStart, lineY + 1, this.Right, lineY + 1);
			}
			finally
			{
				pen.Dispose();
			}
			// The base label draws the text after the lines.
			base.OnPaint(e);
		}
		#endregion
	}
}
