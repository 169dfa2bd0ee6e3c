// What AddParentConstraintAction reads through TOM (BranoMex.Prirara.Compiler.Tom): an ancestor's loaded type
// (Expectation, over 010's CoreModel.TypeReference), a generic definition's parameters (ExpectationGenericParam, over
// CoreModel.GenericParameterSymbol), and the hovered declaration's ancestor list (sourceInherits) and base class.
namespace BranoMex.Prirara.Compiler.Tom
{
    using System.Collections.Generic;

    /// <summary>The two kinds AddParentConstraintAction tells apart: an ancestor written with type arguments (GenericParam) and any other type.</summary>
    public enum ExpectationKind { Type, GenericParam }

    /// <summary>The member a generic parameter's constraint can require.</summary>
    public enum SpecialMethod { Constructor }

    /// <summary>A loaded type.</summary>
    public class Expectation
    {
        private readonly CoreModel.TypeReference type;

        public Expectation(CoreModel.TypeReference type)
        {
            this.type = type;
        }

        public static implicit operator Expectation(CoreModel.TypeReference type)
        {
            return type == null ? null : new Expectation(type);
        }

        public CoreModel.TypeReference Type { get { return type; } }
        public ExpectationKind Kind { get { return type.Kind == CoreModel.TypeKind.GenericInstance ? ExpectationKind.GenericParam : ExpectationKind.Type; } }
        /// <summary>The generic definition an instance was made from.</summary>
        public Expectation GenInstType { get { CoreModel.GenericInstance instance = type as CoreModel.GenericInstance; return instance == null ? null : instance.GenericType; } }
        public int GenParamCount { get { return type.GenericParamCount; } }
        public ExpectationGenericParam GetGenParam(int index) { return new ExpectationGenericParam(type.GetGenericParam(index)); }
        /// <summary>The name without its generic arity ("List`1" gives "List").</summary>
        public string BaseName { get { int tick = type.Name.IndexOf('`'); return tick < 0 ? type.Name : type.Name.Substring(0, tick); } }
        public string FullName { get { return type.FullName; } }
    }

    /// <summary>A generic definition's parameter and its constraints.</summary>
    public class ExpectationGenericParam
    {
        private readonly CoreModel.GenericParameterSymbol parameter;

        public ExpectationGenericParam(CoreModel.GenericParameterSymbol parameter)
        {
            this.parameter = parameter;
        }

        public string Name { get { return parameter.Name; } }
        public int Position { get { return parameter.ParameterNo; } }
        public bool IsReference { get { return parameter.IsReference; } }
        public bool HasConstructor(SpecialMethod method) { return method == SpecialMethod.Constructor && parameter.EmptyPublicCtors; }
        public int ConstraintCount { get { return parameter.ConstraintCount; } }
        public Expectation GetConstraint(int index) { return parameter.GetConstraint(index); }
    }

    public static class ExpectationConsts
    {
        /// <summary>The declaration's ancestor references, read only.</summary>
        public static IReadOnlyList<ParseTree.IReturnReference> CreateImmutableList(List<ParseTree.IReturnReference> references)
        {
            return references == null ? new List<ParseTree.IReturnReference>() : new List<ParseTree.IReturnReference>(references);
        }
    }

    public static class ExpressionUtils
    {
        /// <summary>The type's name as written in the declaring file: its base name with no namespace.</summary>
        public static string LocalNameNoProj(Expectation type)
        {
            return type.BaseName;
        }
    }
}

namespace SmartTags
{
    using System.Collections.Generic;
    using TOM = BranoMex.Prirara.Compiler.Tom;

    public static class AddParentConstraintJoins
    {
        extension(ParseTree.NamedSymbol node)
        {
            /// <summary>The declaration's ancestor list (a class declaration's Ancestors; none for any other node).</summary>
            public List<ParseTree.IReturnReference> sourceInherits { get { ParseTree.Scope scope = node as ParseTree.Scope; return scope == null ? null : scope.Ancestors; } }
        }

        extension(ScopeLoader loader)
        {
            /// <summary>The base class: the first of the ancestors, loaded; null when there is none.</summary>
            public TOM.Expectation LoadExpectation(IReadOnlyList<ParseTree.IReturnReference> ancestors)
            {
                return ancestors.Count == 0 ? null : loader.LoadExpectation(ancestors[0]);
            }

            /// <summary>
            /// What the base class holds under the parameter's name: the type argument it passes at that
            /// parameter's place when it is an instance of the parameter's definition, else its own generic
            /// parameter of that name; null when it holds none.
            /// </summary>
            public TOM.Expectation GetExistingGenericParameterFor(TOM.Expectation baseclass, TOM.ExpectationGenericParam param)
            {
                if (baseclass == null)
                    return null;
                CoreModel.GenericInstance instance = baseclass.Type as CoreModel.GenericInstance;
                if (instance != null)
                {
                    CoreModel.TypeReference definition = instance.GenericType;
                    for (int i = 0; i < definition.GenericParamCount && i < instance.TypeArguments.Count; i++)
                        if (definition.GetGenericParam(i).Name == param.Name)
                            return instance.TypeArguments[i];
                    return null;
                }
                for (int i = 0; i < baseclass.GenParamCount; i++)
                    if (baseclass.GetGenParam(i).Name == param.Name)
                        return baseclass.Type.GetGenericParam(i);
                return null;
            }
        }
    }
}
