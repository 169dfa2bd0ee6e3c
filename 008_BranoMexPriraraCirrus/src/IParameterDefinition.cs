/*
 * An editable parameter with a source position. Its new members add setters over IParameter's
 * read-only ones, and RemoveDefault handles the default separately.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IParameterDefinition : IParameter, IElementDefinition, IPosition
    {
        void RemoveDefault();
        new object Default { get; set; }
        new ParameterModifier Mode { get; set; }
        new string Name { get; set; }
        new IType Type { get; set; }
    }
}
