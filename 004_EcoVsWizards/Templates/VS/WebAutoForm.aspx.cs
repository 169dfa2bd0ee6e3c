using System;
using System.Web.UI;

namespace $rootnamespace$
{
  /// <summary>Shows the members of the object whose external id is given as ?id=.</summary>
  public partial class $safeitemname$ : Page
  {
    protected readonly $FullEcoSpaceTypeName$ EcoSpace = new $FullEcoSpaceTypeName$();

    protected void Page_Load(object sender, EventArgs e)
    {
      EcoSpace.Active = true;
      string id = Request.QueryString["id"];
      if (string.IsNullOrEmpty(id))
        return;
      Details.DataSource = new object[] { EcoSpace.ExternalIds.ObjectForId(id).AsObject };
      Details.DataBind();
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
      EcoSpace.Active = false;
    }
  }
}
