namespace $rootnamespace$
{
  public partial class $safeitemname$
  {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox Expression;
    protected global::System.Web.UI.WebControls.Button Show;
    protected global::System.Web.UI.WebControls.GridView Grid;
  }
}
