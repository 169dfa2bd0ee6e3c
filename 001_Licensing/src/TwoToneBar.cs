using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A thin line control drawn in one colour or in two tones.
/// </summary>
internal class TwoToneBar : Control
{
    private Color fcLeft, fcRight;
    private Orientation fOrientation;
    private bool fTwoTone;

    /// <summary>
    /// TwoToneBar Constructor.
    /// </summary>
    public TwoToneBar() : base()
    {
        // Set defaults
        fcLeft = Color.FromKnownColor(KnownColor.ControlLightLight);
        fcRight = Color.FromKnownColor(KnownColor.ControlDark);
        fTwoTone = true;

        // Without this, a resize repaints only the newly exposed area, so the halves would be left
        // split at the old thickness.
        ResizeRedraw = true;
        // A thickness of 2 gives each tone exactly one pixel.
        Height = 2;
        Width = 100;
    }

    #region Public Methods

    /// <summary>
    /// TwoTone.
    /// </summary>
    public bool TwoTone
    {
        get { return fTwoTone; }
        set { fTwoTone = value; }
    }

    /// <summary>
    /// LightColor.
    /// </summary>
    public Color LightColor
    {
        get { return fcLeft; }
        set { fcLeft = value; }
    }

    /// <summary>
    /// DarkColor.
    /// </summary>
    public Color DarkColor
    {
        get { return fcRight; }
        set { fcRight = value; }
    }

    /// <summary>
    /// Orientation.
    /// </summary>
    public Orientation Orientation
    {
        get { return fOrientation; }
        set { fOrientation = value; }
    }

    /// <summary>
    /// GetOrientedLength gets the height of the control when it is horizontal, otherwise its width.
    /// </summary>
    public int GetOrientedLength
    {
        get
        {
            // This returns the line's thickness, not its length; the default orientation is
            // Horizontal.
            if (Orientation != Orientation.Horizontal)
            {
                return Width;
            }
            else
            {
                return Height;
            }
        }
    }

    #endregion
    #region Protected Methods

    /// <summary>
    /// Override OnPaint to draw the line.
    /// </summary>
    /// <param name="pe"></param>
    protected override void OnPaint(PaintEventArgs pe)
    {
        Graphics g = pe.Graphics;

        Brush Br1 = null;

        Brush Br2 = null;

        if (TwoTone)
        {
            Br1 = new SolidBrush(LightColor);
            Br2 = new SolidBrush(DarkColor);
            if (Orientation == Orientation.Horizontal)
            {
                // The dark half comes first, at the top or left. With an odd thickness, such as 3,
                // each half is 1 and the last pixel keeps the background.
                g.FillRectangle(Br2, 0, 0, Width, GetOrientedLength / 2);
                g.FillRectangle(Br1, 0, GetOrientedLength / 2, Width, GetOrientedLength / 2);
            }
            else
            {
                g.FillRectangle(Br2, 0, 0, GetOrientedLength / 2, Height);
                g.FillRectangle(Br1, GetOrientedLength / 2, 0, GetOrientedLength / 2, Height);
            }
        }
        else
        {
            // A single-tone line is drawn in LightColor; DarkColor is ignored.
            Br1 = new SolidBrush(LightColor);
            if (Orientation == Orientation.Horizontal)
            {
                g.FillRectangle(Br1, 0, 0, Width, GetOrientedLength);
            }
            else
            {
                g.FillRectangle(Br1, 0, 0, GetOrientedLength, Height);
            }
        }
        // Br2 stays null in single-tone mode, so it is disposed only if it was created.
        if (Br1 != null)
        {
            Br1.Dispose();
        }
        if (Br2 != null)
        {
            Br2.Dispose();
        }
    }
    #endregion
}
