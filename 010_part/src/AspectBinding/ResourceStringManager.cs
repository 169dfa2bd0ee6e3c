/*
 * Returns resource strings by token, looking each token up in the generated resources with their
 * configured culture.
 */
namespace AspectBinding
{
  public class ResourceStringManager : BranoMex.Prirara.Cirrus.Implementation.ResourceManager
  {
    protected override string GetString(string aToken)
    {
      return BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString(aToken, BranoMex.Prirara.Cirrus.Properties.Resources.Culture);
    }
  }
}
