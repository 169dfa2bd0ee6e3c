namespace $rootnamespace$
{
  public partial class $safeitemname$
  {
    private void InitializeComponent()
    {
      this.Text = "$safeitemname$";
    }
  }
}
