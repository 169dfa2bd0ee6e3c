using System.Web.Services;

namespace $rootnamespace$
{
  [WebService(Namespace = "http://tempuri.org/")]
  public class $safeitemname$ : WebService
  {
  }
}
