/*
 * Tells regular, initial and final states apart among state-machine vertices.
 */
namespace Eco.UmlRt.Impl
{
    public enum VertexKind { RegularState, InitialState, FinalState }

}
