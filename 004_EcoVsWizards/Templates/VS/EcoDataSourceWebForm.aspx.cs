using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Eco.ObjectRepresentation;

namespace $rootnamespace$
{
  /// <summary>Shows the objects an OCL expression gives (for example Person.allInstances) in a grid.</summary>
  public partial class $safeitemname$ : Page
  {
    protected readonly $FullEcoSpaceTypeName$ EcoSpace = new $FullEcoSpaceTypeName$();

    protected void Page_Load(object sender, EventArgs e)
    {
      EcoSpace.Active = true;
      if (Expression.Text.Length == 0)
        return;
      // A single value is shown as one row.
      IElement result = EcoSpace.Ocl.Evaluate(Expression.Text);
      ArrayList rows = new ArrayList();
      foreach (IElement element in result as IElementCollection ?? (IEnumerable)new[] { result })
        rows.Add(element.AsObject);
      Grid.DataSource = rows;
      Grid.DataBind();
    }

    protected void Grid_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
      Grid.PageIndex = e.NewPageIndex;
      Grid.DataBind();
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
      EcoSpace.Active = false;
    }
  }
}
