namespace $rootnamespace$
{
  public partial class $safeitemname$ : System.Web.UI.Page
  {
  }
}
