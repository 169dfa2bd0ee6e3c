using Eco.UmlCodeAttributes;

namespace $PackageNameSpace$
{
  [UmlElement(Id = "$Class1Id$")]
  public partial class Class1
  {
    [UmlElement(Id = "$Attribute1Id$")]
    public string Attribute1 { get; set; }
  }
}
