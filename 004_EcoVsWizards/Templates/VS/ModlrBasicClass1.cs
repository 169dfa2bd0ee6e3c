namespace $PackageNameSpace$
{
  public partial class Class1
  {
  }
}
