/*
 * Parameter collection adding nothing beyond its generic base and interface.
 */
namespace Eco.UmlRt.Impl
{
	public class ParameterCollection : ModelElementCollectionBaseY<IParameter>, IParameterCollection
	{
	}
}
