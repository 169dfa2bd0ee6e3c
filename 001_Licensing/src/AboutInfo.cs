using System.Diagnostics;

/// <summary>
/// Support details shown with licensing messages: company (a), phone (b), website (c), support
/// contact (d), product name (e) and which of them to show (agg all features, agh phone, agi
/// company, agj website). Filled by SupportInfoAttribute.GetSupportInfo.
/// </summary>
internal class AboutInfo
{
    public string a;
    public string b;
    public string c;
    public string d;
    public string e;
    public bool agg;
    public bool agh;
    public bool agi;
    public bool agj;

    public string ProductName
    {
        get { return e; }
    }

    public string Company
    {
        get { return a; }
    }

    public string Phone
    {
        get { return b; }
    }

    public string Website
    {
        get { return c; }
    }

    /// <summary>
    /// The full reasons for a refused licence are shown in a dialog while a debugger is attached.
    /// </summary>
    public bool DebugMode
    {
        get { return Debugger.IsAttached; }
    }
}
