// Round 5 (b5): the names the member builders (MemberBuilder, FutureBridgeBuilder, SetTypeEmitter,
// MetaClassBuilder) read the model under; each forwards to the member named or holds the builders' state.
namespace Prirara.Compiler
{
    using ڄ;

    public sealed partial class PropertyDefinition
    {
        /// <summary>The name upper-cased, as lookups key it, and its hash.</summary>
        public string UpperName { get { return Helpers.ToUpperFast(Name); } }
        public int NameHash { get { return Helpers.GetStringHash(UpperName); } }

        /// <summary>MemberBuilder's mark: the property itself while its accessors are being built (guards re-entry).</summary>
        public object UserData { get; set; }
    }
}

namespace ڄ
{
    public partial class ClassSymbol
    {
        /// <summary>The class's nested MetaClass (MetaClassBuilder makes it); null until made.</summary>
        public ClassSymbol MetaClassSymbol { get; set; }

        /// <summary>The MetaClass as MemberBuilder reads it (the same as MetaClassSymbol).</summary>
        public ClassSymbol MetaClassType { get { return MetaClassSymbol; } set { MetaClassSymbol = value; } }

        /// <summary>On a MetaClass: the class it is the MetaClass of.</summary>
        public ClassSymbol MetaClassOwner { get; set; }

        /// <summary>Set once MetaClassBuilder has filled the MetaClass's members.</summary>
        public bool IsBuilt { get; set; }

        /// <summary>A new property of the class (the same as CreateProperty).</summary>
        public Prirara.Compiler.PropertyDefinition AddProperty() { return CreateProperty(); }
    }

    public partial class MethodDefinition
    {
        /// <summary>The anonymous methods declared in the body (a property getter's carried over to its get_ method).</summary>
        public CodeModel.ScopeList AnonymousMethods { get; set; }

        /// <summary>A method whose body FutureBridgeBuilder wrote whole; the body binder leaves it as it is.</summary>
        public bool IsPrebuilt { get; set; }

        /// <summary>A property accessor's attribute body moved onto its get_/set_ method.</summary>
        public AttributeList AccessorBody { get; set; }

        /// <summary>Marks that the array-parameter and generic checks have reported once already.</summary>
        public bool ArrayErrorReported { get; set; }
        public bool GenericsValidated { get; set; }

        /// <summary>A method the compiler made (an event's add_/remove_/raise_, a property's get_/set_).</summary>
        public bool IsGenerated { get; set; }

        /// <summary>Non-zero for a method that implements an interface member under another name.</summary>
        public int ImplementationIndex { get; set; }

        /// <summary>The accessor a generated method was made from.</summary>
        public MethodDefinition OriginalMethod { get; set; }

        /// <summary>A class method's MetaClass stub (on the method) and the method it calls (on the stub).</summary>
        public MethodDefinition LinkedMethod { get; set; }
    }

    public partial class FieldSymbol
    {
        /// <summary>The field's initializer (the same as InitialValue).</summary>
        public ExpressionNode Attributes { get { return InitialValue; } set { InitialValue = value; } }
    }

    public partial class AttributeList
    {
        /// <summary>Appends the other list's attributes.</summary>
        public void AppendChildren(AttributeList other)
        {
            for (int i = 0; i < other.Count; i++) Add(other[i]);
        }
    }

    public partial class TypeReference
    {
        /// <summary>The type's name as messages show it (Helpers.GetDisplayTypeName).</summary>
        public string DisplayName { get { return Helpers.GetDisplayTypeName(this); } }
    }

    public partial class OverloadResolver
    {
        /// <summary>The same as IsAssignable(left, right, couldBeConstraint).</summary>
        public static bool IsCompatible(TypeReference left, TypeReference right, bool couldBeConstraint)
        {
            return IsAssignable(left, right, couldBeConstraint);
        }

        /// <summary>The same as InstantiateType(context, arguments, type).</summary>
        public TypeReference ResolveInstance(TypeReference context, System.Collections.Generic.IList<TypeReference> arguments, TypeReference type)
        {
            return InstantiateType(context, arguments, type);
        }
    }
}

public partial class ExprNodeC
{
    /// <summary>The statement run when the condition holds (the same as ThenStatement).</summary>
    public CodeModel.ElementBase2 Body { get { return ThenStatement; } set { ThenStatement = value; } }
}
