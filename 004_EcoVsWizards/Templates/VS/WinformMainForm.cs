using System.Windows.Forms;

namespace $rootnamespace$
{
  public partial class $safeitemname$ : Form
  {
    private readonly $FullEcoSpaceTypeName$ ecoSpace = new $FullEcoSpaceTypeName$();

    public $safeitemname$()
    {
      InitializeComponent();
      ecoSpace.Active = true;
    }
  }
}
