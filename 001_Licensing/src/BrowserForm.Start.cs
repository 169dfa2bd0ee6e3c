using System;

internal partial class BrowserForm
{
    /// <summary>
    /// Opens the browser on startAddress (the purchase page SetupForm builds) for the licence.
    /// </summary>
    public BrowserForm(string startAddress, AppResources resources)
    {
        this.startAddress = startAddress;
        this.resources = resources;
        InitializeComponent();
        this.browser.AddEventHandler(new WebBrowserHost.BeforeNavigateEventHandler(this.OnBeforeNavigate));
        this.browser.Navigate(startAddress);
    }
}
