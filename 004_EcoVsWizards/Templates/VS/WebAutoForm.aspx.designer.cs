namespace $rootnamespace$
{
  public partial class $safeitemname$
  {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DetailsView Details;
  }
}
