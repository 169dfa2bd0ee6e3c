using Eco.UmlCodeAttributes;

namespace $PackageNameSpace$
{
  [UmlElement("Package", Id = "$PackageId$")]
  public partial class $PackageCodeName$
  {
  }
}
