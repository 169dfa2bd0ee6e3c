using System.Web.Mvc;

namespace $rootnamespace$.Controllers
{
  public class HomeController : EcoController
  {
    public ActionResult Index() { return View(); }
    public ActionResult About() { return View(); }
  }
}
