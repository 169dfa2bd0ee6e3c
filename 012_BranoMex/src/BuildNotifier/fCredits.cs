/*
 * Draws a scrolling credits panel from a markup string. Setting ScrollText splits the string into
 * lines and turns each one into a CreditsLine subclass chosen by its '|'-separated fields. A
 * padding line almost as tall as the control comes first, so the text starts at the bottom.
 * StartScrolling runs a 25 ms timer whose ticks raise timeIndex and repaint. OnPaint draws the
 * lines shifted up by that many pixels, holds the last line centred once it arrives and stops the
 * timer when only that line is left on screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using BranoMex.Prirara.VisualStudio.Properties;

namespace BuildNotifier
{
	#region public class CreditsView : Control
	public class CreditsView : System.Windows.Forms.Control
	{
		#region OnTimerEvent
		/// <summary>
		/// Each tick moves the content up one pixel, because OnPaint offsets every line by
		/// -timeIndex.
		/// </summary>
		private void OnTimerEvent(object sender, System.EventArgs e) {
			timeIndex ++;
			Invalidate();
		}
		#endregion
		#region Prepare Lines
		private void PrepareLines()
		{
			// Lines may end in \r\n or a bare \r. The padding line goes first so the first real
			// line begins 10 pixels above the bottom edge.
			var lines = messageText.Split(new[] { "\r\n", "\r" }, StringSplitOptions.None);
      lineArray = new ArrayList(lines.Length + 1);
      lineArray.Add(new TopPaddingLine(this));
			if (lines != null) {
        foreach(string line in lines) {
          var creditsLine = GetLine(line);
          if (creditsLine != null) lineArray.Add(creditsLine);
        }
      }
		}
    #endregion
    #region GetLine
		CreditsLine GetLine(string line) {
			// One field gives plain text. Two fields pick the kind by prefix, and an unknown
			// prefix returns null, which PrepareLines skips. Three fields make a two-column line
			// whose first field is ignored. More than three fields show the raw line.
			string[] parts = line.Split('|');
			CreditsLine result = default(CreditsLine);
			switch(parts.Length) {
				case 1:
					result = new TextLine(this,line);
					break;
				case 2:
					switch (parts[0]) {
						case "h":
							result = new CenteredLabel(this,parts[1]);
							break;
						case "s":
							result = new DividerLine(this);
							break;
						case "p":
							result = new SpaceLine(this);
							break;
						case "i":
							result = new ImageLine(this,parts[1]);
							break;
						case "t":
							result = new TextLine(this,parts[1]);
							break;
					}
					break;
				case 3:
					result = new TwoColumnLine(this,parts[1],parts[2]);
					break;
				default:
					result = new TextLine(this,line);
					break;
			}
			return result;
		}
    #endregion
    #region ScrollText
    string messageText;
    #region ScrollText
		public string ScrollText {
			get {
				return messageText;
			}
			set {
				SetMessageText(value);
			}
		}
		#endregion
		#region SetMessageText
		private void SetMessageText(string value)
    {
			// Only a changed value stops the timer and rebuilds the lines; scrolling is not
			// restarted here.
			if (value != messageText) {
				StopScrolling();
				messageText = value;
				PrepareLines();
			}
		}
    #endregion
    #endregion
    #region lineArray
    private ArrayList lineArray;
    #endregion

    #region startIndex
    int startIndex;
    #endregion

    #region timeIndex
    int timeIndex;
    #endregion

	  #region OnPaint(...)
	  protected override void OnPaint(PaintEventArgs e) {
			// Everything is drawn into an off-screen bitmap first and copied to the screen in one
			// step, which pairs with the empty OnPaintBackground to avoid flicker.
			Bitmap bitmap = new Bitmap(Size.Width,Size.Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			try {
        Brush bkBrush = new SolidBrush(BackColor);
        graphics.FillRectangle(
				  bkBrush,
				  0,
				  0,
				  Size.Width,
				  Size.Height);
        // startIndex is only ever 0, so every paint walks from the first line and skips those
        // scrolled fully above the top.
        int index = startIndex;
        int position = 0 - timeIndex;
				bool ready = true;
				while (position < Size.Height && index < lineArray.Count) {
					var line = (CreditsLine) lineArray[index];
					if (position + line.Height < 0 && index < lineArray.Count - 1) {
          } else {
						// The last line stops at the vertical centre: with a 300 pixel view and a
						// 54 pixel image, it holds at 123. Painting any other line clears ready,
						// so the timer stops on the first frame where only the last line shows.
						if (index == lineArray.Count - 1) {
							var extra = (Size.Height - line.Height) / 2;
							if (position < extra) position = extra;
						} else ready = false;
						line.Paint(graphics, position);
					}
					position += line.Height;
					index ++;
				}
				e.Graphics.DrawImage(bitmap, new Point(0,0));
				if (ready) StopScrolling();
			} finally {
				graphics.Dispose();
				bitmap.Dispose();
			}
	  }
	  #endregion
	  #region OnPaintBackground(...)
	  /// <summary>
	  /// Left empty because OnPaint fills the whole area itself.
	  /// </summary>
	  protected override void OnPaintBackground(PaintEventArgs pevent) {
	  }
	  #endregion
    #region public CreditsView()
    public CreditsView()
		{
      startIndex = 0;
			// The cloned font is what ScrollFont returns. The line classes draw with the control's
			// Font.
			font = (Font) Font.Clone();
		}
		#endregion
    #region public void StartScrolling()
    public void StartScrolling()
		{
			// Any running timer is stopped first so only one drives the scroll. timeIndex is not
			// reset, so scrolling resumes from the current offset.
			StopScrolling();
      this.timer = new Timer();
      timer.Tick += new System.EventHandler(OnTimerEvent);
      timer.Interval = 25;
			timer.Start();
		}
    #endregion
    #region public void StopScrolling()
    public void StopScrolling()
		{
			if (timer != null) {
				timer.Stop();
				timer.Dispose();
				timer = null;
			}
		}
    #endregion

    private Timer timer;
    #region ScrollFont
  	public Font ScrollFont 
    {
      get {
        return font;
      }
      set {
        font = value;
      }
    }
    #endregion
    private Font font;
	}
	#endregion

#region class TopPaddingLine
/// <summary>
/// Blank line as tall as the view minus 10 pixels, which delays the first real line until it rises
/// from the bottom.
/// </summary>
class TopPaddingLine : CreditsLine
{
	#region Height
	public override int Height 
  {
		get	{
			return Owner.Size.Height - 10;
		}
	}
  #endregion
  #region Constructor
  public TopPaddingLine(CreditsView host) : base(host)
	{}
  #endregion
}
#endregion
#region class CreditsLine
/// <summary>
/// Base for one row of the credits. Height sets how far the next row moves down, and the default
/// Paint draws nothing.
/// </summary>
abstract class CreditsLine
{
#region Owner
	CreditsView host;
	public CreditsView Owner 
  {
		get {
			return host;
		}
		set {
			host = value;
		}
	}
  #endregion
  #region Height
  public abstract int Height
  {
    get;
  }
  #endregion
  #region Constructor
  public CreditsLine(CreditsView host)
	{
    Owner = host;
	}
  #endregion

  #region Paint(Graphics aGraphics, int aTop)
  public virtual void Paint(Graphics aGraphics, int aTop)
	{
	}
	#endregion
}
#endregion
#region class TextLine
class TextLine : CreditsLine 
{
#region LineText
  string message;
  public string LineText 
  {
    get	{
      return message;
    }
    set	{
      message = value;
    }
  }
  #endregion
  #region Height
  public override int Height
  {
    get {
			return Owner.Font.Height;
		}
	}
	#endregion
	#region Constructor
  public TextLine(CreditsView host, String line) : base(host) {
		message = line;
	}
	#endregion
  #region Paint
	public override void Paint(Graphics g,int top) 
  {
		float textlen=g.MeasureString(message,Owner.Font).Width;
		// Centres the text: a 300 pixel string in a 700 pixel view starts at 200.
		float left=(Owner.Size.Width-textlen)/2;
		g.DrawString(message,Owner.Font,new SolidBrush(Owner.ForeColor),new PointF(left, top));
	}
	#endregion
}
#endregion
#region class DividerLine
class DividerLine : CreditsLine {
	#region Height
	public override int Height {
		get	{
			return 10;
		}
	}
	#endregion
	#region Paint(...)
	public override void Paint(Graphics g,int top)
	{
		// Draws a centred 60 pixel rule halfway down the 10 pixel row: in a 700 pixel view, from
		// 320 to 380.
		int y = top + Height/2;
		int x1 = Owner.Size.Width/2-30;
		g.DrawLine(new Pen(Owner.ForeColor),new Point(x1,y),new Point(Owner.Size.Width-x1,y));
	}
	#endregion
	#region Constructor
	public DividerLine(CreditsView host) : base(host)
	{}
	#endregion
}
#endregion
#region class SpaceLine
/// <summary>
/// Empty 15 pixel gap that relies on the base Paint drawing nothing.
/// </summary>
class SpaceLine : CreditsLine 
{

	#region Height
	public override int Height 
  {
		get	{
			return 15;
		}
	}
	#endregion
	#region Constructor
	public SpaceLine(CreditsView host) : base(host)
	{}
	#endregion
}
#endregion
#region class ImageLine
class ImageLine: CreditsLine 
{
	#region Image
	Image image;
	#endregion
	#region imagePath
	string imagePath;
	#endregion
	#region Height
	public override int Height 
  {
		get {
			return image.Height + 4;
		}
	}
	#endregion
	#region Constructor
	public ImageLine(CreditsView host, String imagePath) : base(host)
	{
		this.imagePath = imagePath;
		// The name is looked up as a manifest resource in this class's assembly, and a missing one
		// throws with a formatted message.
		var stream = GetType().Assembly.GetManifestResourceStream(imagePath);
    try {
      if (stream == null) throw new Exception(string.Format(Resources.strImage_0_not_found,imagePath));
      // The image is copied into a new Bitmap because an image loaded with FromStream needs its
      // stream to stay open; the copy lets the stream close.
      using (var loaded = Image.FromStream(stream)) this.image = new Bitmap(loaded);
    } finally {
      if (stream != null) stream.Close();
    }
  }
  #endregion
  #region Paint
  public override void Paint(Graphics g, int top) 
  {
		float left=(float)((Owner.Size.Width-image.Width)/2.0);
		// The image is centred horizontally, and 2 pixels above and below give the row its extra 4
		// pixel height.
		g.DrawImage(image, left, top + 2, image.Width, image.Height);
	}
  #endregion
  #region ResourceName
  public string ResourceName
  {
		get {
			return imagePath;
		}
		set {
			imagePath = value;
		}
	}
  #endregion
}
#endregion
#region class TwoColumnLine
class TwoColumnLine : TextLine {
  #region RightText
	string message2;
	#endregion
	#region Paint(...)
	public override void Paint(Graphics g, int top) {
    // The left text ends 2 pixels left of centre and the right text starts 2 pixels right of it:
    // in a 700 pixel view, around 348 and 352.
    var len0 = g.MeasureString(LineText,Owner.Font).Width;
		var left = Owner.Size.Width / 2 - len0 - 2;
		g.DrawString(LineText,Owner.Font,new SolidBrush(Owner.ForeColor),new PointF(left, top));
		left = Owner.Size.Width / 2 + 2;
		g.DrawString(message2, Owner.Font,new SolidBrush(Owner.ForeColor),new PointF(left, top));
	}
	#endregion
	#region Constructor
  public TwoColumnLine(CreditsView host, String line, String aLine2) : base(host, line) 
  {
		message2 = aLine2;
	}
  #endregion
  #region RightText
  public string RightText
  {
		get {
			return message2;
		}
		set {
			message2 = value;
		}
	}
  #endregion
}
#endregion

}
