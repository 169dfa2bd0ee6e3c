using System.Web.Mvc;

namespace $rootnamespace$.Controllers
{
  public class $safeitemname$ : Controller
  {
    protected $FullEcoSpaceTypeName$ EcoSpace = new $FullEcoSpaceTypeName$();
  }
}
