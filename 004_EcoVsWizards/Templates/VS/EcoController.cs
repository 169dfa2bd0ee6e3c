using System.Web.Mvc;

namespace $rootnamespace$.Controllers
{
  public class EcoController : Controller
  {
    protected $FullEcoSpaceTypeName$ EcoSpace = new $FullEcoSpaceTypeName$();
  }
}
