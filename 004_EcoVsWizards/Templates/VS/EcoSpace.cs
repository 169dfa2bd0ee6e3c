using Eco.Handles;
[%if EcoSpacePersistence == PMClient%]
using Eco.Persistence;
[%endif%]

namespace $rootnamespace$
{
  [Eco.UmlCodeAttributes.EcoSpace]
  public partial class $safeitemname$ : DefaultEcoSpace
  {
[%if PackageFieldType%]
    private $PackageFieldType$ $PackageFieldName$;
[%endif%]
    public $safeitemname$()
    {
      InitializeComponent();
    }
  }
}
