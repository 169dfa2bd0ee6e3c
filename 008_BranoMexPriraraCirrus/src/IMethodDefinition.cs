/*
 * An editable method. Besides setters for the signature, it hands out Value objects for locals,
 * parameters and the result, and lets callers replace, wrap or convert the body as Statement
 * trees. StatementDelegate is the callback shape that builds a Statement from the services and a
 * method.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    using BranoMex.Prirara.Cirrus.Statements;
    using BranoMex.Prirara.Cirrus.Values;

    public delegate Statement StatementDelegate(IServices aContext, IMethodDefinition aMethod);

    public enum SurroundMethod { Never, Always, Exception }

    public interface IMethodDefinition : IMemberDefinition, IAttributeDefinitionProvider, IAttributesProvider, IElementDefinition, IMethod, IMember, IGenericParametersProvider, IPosition
    {
        IParameterDefinition AddParameter(String name, ParameterModifier mode, IType type);
        Value GetLocal(String aName);
        /// <summary>
        /// Overloads with an IType pass a type for the value along with the name. GetParameter and
        /// GetResult follow the same pattern.
        /// </summary>
        Value GetLocal(String aName, IType aType);
        Value GetParameter(String aName);
        Value GetParameter(String aName, IType aType);
        ArrayValue GetParameterArrayValue();
        Value GetResult();
        Value GetResult(IType aType);
        void RemoveParameter(IParameterDefinition parameter);
        void RemoveParameter(Int32 no);
        void ReplaceMethodBody(Statement Code);

        new Boolean Final { get; set; }
        new IType Result { get; set; }
        new Boolean SpecialName { get; set; }
        Boolean External { get; set; }
        new VirtualMode Virtual { get; set; }

        /// <summary>
        /// before and after are Statement trees placed around the existing body, and callwhen takes
        /// one of the SurroundMethod values.
        /// </summary>
        void SurroundMethodBody(Statement before, Statement after, SurroundMethod callwhen);
        Value MethodBodyToStatementAnonymous();

        Boolean Empty { get; set; } //This indicates that there is a body, but since there is no code in that body the code generators are allowed to omit any code generated for it.
    }
}
