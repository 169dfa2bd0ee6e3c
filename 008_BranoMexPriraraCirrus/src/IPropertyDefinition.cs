namespace BranoMex.Prirara.Cirrus
{
    using System;

    using BranoMex.Prirara.Cirrus.Values;

    /// <summary>
    /// Editable property. An accessor can be given either as an expression (ReadExpression or
    /// WriteExpression) or as a method definition.
    /// </summary>
    public interface IPropertyDefinition : IMemberDefinition, IAttributeDefinitionProvider, IAttributesProvider, IElementDefinition, IProperty, IMember, IPosition
    {
        Value ReadExpression { get; set; }
        Value WriteExpression { get; set; }

        Boolean ReadOnly { get; set; }
        Boolean ImplicitField { get; set; } //This just causes it to behave like a property if "ReadOrWriteCode" is not supplied. it will get the getter and setter methods as code, but it will not have a "GetterCode" or "SetterCode"
        /// <summary>
        /// Gives the backing field that is used when ImplicitField is set.
        /// </summary>
        IFieldDefinition GetImplicitField();
        IParameterDefinition GetParameter(Int32 no);

        new Int32 ParameterCount { get; }
        new IType Type { get; set; }
        IParameterDefinition AddParameter(String name, ParameterModifier mode, IType type);
        void RemoveParameter(Int32 no);
        new IMethodDefinition ReadMethod { get; set; }

        new IMethodDefinition WriteMethod { get; set; }
    }
}
