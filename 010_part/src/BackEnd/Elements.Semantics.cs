/*
 * Declares one internal contract for an object that hands back a MetaDataMember through
 * GetResolution.
 */
namespace BackEnd
{
  internal interface IResolutionProvider
  {
    BranoMex.Prirara.PERWAPI.MetaDataMember GetResolution();
  }
}
