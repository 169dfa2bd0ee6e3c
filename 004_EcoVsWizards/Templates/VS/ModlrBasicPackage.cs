namespace $PackageNameSpace$
{
  public partial class $PackageCodeName$
  {
  }
}
