namespace $rootnamespace$
{
  public partial class $safeitemname$ : System.Web.Mvc.ViewMasterPage
  {
  }
}
