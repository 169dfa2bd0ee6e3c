/*
 * How a parameter is passed, as read through IParameter.Mode and given to AddParameter.
 */
namespace BranoMex.Prirara.Cirrus
{
    public enum ParameterModifier { In, Out, Ref, Params, Const }
}
