using Eco.Persistence;

namespace $rootnamespace$
{
  public partial class $safeitemname$ : PersistenceMapperProvider
  {
    public $safeitemname$()
    {
      InitializeComponent();
    }
  }
}
