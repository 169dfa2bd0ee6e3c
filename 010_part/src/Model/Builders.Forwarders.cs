// the names the member builders (MemberBuilder, FutureBridgeBuilder, SetTypeEmitter,
// MetaClassBuilder) read the model under; each forwards to the member named or holds the builders' state.

// MetaClassBuilder's name for the type-name helpers.
global using TypeNames = CoreModel.Helpers;
namespace Prirara.Compiler
{
    using CoreModel;

    public sealed partial class PropertyDefinition
    {
        /// <summary>The name upper-cased, as lookups key it, and its hash.</summary>
        public string UpperName { get { return Helpers.ToUpperFast(Name); } }
        public int NameHash { get { return Helpers.GetStringHash(UpperName); } }

        /// <summary>MemberBuilder's mark: the property itself while its accessors are being built (guards re-entry).</summary>
        public object UserData { get; set; }
    }
}

namespace CoreModel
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
    }

    public partial class MethodDefinition
    {
        /// <summary>The anonymous methods declared in the body (a property getter's carried over to its get_ method).</summary>
        public CodeModel.ScopeList AnonymousMethods { get; set; }

        /// <summary>A method whose body FutureBridgeBuilder wrote whole; the body binder leaves it as it is.</summary>
        public bool IsPrebuilt { get; set; }

        /// <summary>A property accessor's attribute body moved onto its get_/set_ method.</summary>
        public AttributeList AccessorBody { get; set; }

        /// <summary>Marks that the array-parameter and generic checks, and a declared operator's own check, have reported once already.</summary>
        public bool ArrayErrorReported { get; set; }
        public bool GenericsValidated { get; set; }
        public bool OperatorReported { get; set; }

        /// <summary>A method the compiler made (an event's add_/remove_/raise_, a property's get_/set_).</summary>
        public bool IsGenerated { get; set; }

        /// <summary>Non-zero for a method that implements an interface member under another name.</summary>
        public int ImplementationIndex { get; set; }

        /// <summary>The accessor a generated method was made from.</summary>
        public MethodDefinition OriginalMethod { get; set; }

        /// <summary>A class method's MetaClass stub (on the method) and the method it calls (on the stub).</summary>
        public MethodDefinition LinkedMethod { get; set; }

        /// <summary>The method's explicit lock expression (a property's carried over to its accessors); null when none.</summary>
        public ExpressionNode Documentation { get; set; }

        /// <summary>The block of the method's field and variable initializers (the same as Initialization).</summary>
        public global::BlockNode2 InitializationBlock { get { return Initialization; } set { Initialization = value; } }

        /// <summary>Set when the method's generic parameters clash with its class's.</summary>
        public bool HasInvalidGenerics { get; set; }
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

namespace CoreModel
{
    public partial class ClassSymbol
    {
        /// <summary>The class's own method with that upper-case name; null when it has none.</summary>
        public MethodDefinition GetMethod(string upperName)
        {
            for (int i = 0; i < MethodCount; i++)
                if (GetMethod(i).UpperName == upperName) return GetMethod(i);
            return null;
        }
    }
}

namespace BranoMex.Prirara.Compiler
{
    using CoreModel;

    /// <summary>SetTypeEmitter's names for a set type's entries and build state.</summary>
    public partial class OrdinalTypeElement
    {
        /// <summary>The set's entries (the type's elements: AddElement, Elements).</summary>
        public EntryView AddEntry() { return AddElement(); }

        /// <summary>The set's word field at index (AddField order): the entries, constants among the fields, are not counted.</summary>
        public new FieldSymbol GetField(int index)
        {
            foreach (MemberDefinition member in DeclaredMembers)
                if (member is FieldSymbol && !(member is EntryView) && index-- == 0)
                    return (FieldSymbol)member;
            return null;
        }
        public int EntryCount { get { return Elements.Count; } }
        public EntryView GetEntry(int index) { return Elements[index]; }

        /// <summary>The single bound of a set written as set of 0..N (its element count); 0 when not given.</summary>
        public int Bound { get; set; }

        /// <summary>1 once SetTypeEmitter started on the set (guards re-entry).</summary>
        public int Completion { get; set; }

        /// <summary>The set's size in 64-bit words (the @Set constant): its Ordinal, which IsSet answers.</summary>
        public int USize { get { return Ordinal; } set { Ordinal = value; } }

        /// <summary>The set's entries share its comments; the type is a compiler-made helper.</summary>
        public bool ReferenceComments { get; set; }
        public bool IsHelper { get; set; }

        /// <summary>The unit the set type is declared in (the same as Session).</summary>
        public object Parent { get { return Session; } }
    }
}

namespace CoreModel
{
    public partial class TypeReference
    {
        /// <summary>The unit the type is declared in (the same as Session), as MetaClassBuilder passes it on.</summary>
        public object Context { get { return Session; } set { Session = value; } }

        /// <summary>The type's own generic parameter at that index, as the arguments of its closed form (GetGenericParameter).</summary>
        public TypeReference GetGenericArgument(int index) { return GetGenericParameter(index); }

        /// <summary>An enum's underlying type (the same as EnumBaseType).</summary>
        public TypeReference UnderlyingType { get { return EnumBaseType; } }
    }

    public partial class ClassSymbol
    {
        /// <summary>Sets the name and its upper-case key (the same as SetName).</summary>
        public void AssignName(string name, string upperName) { SetName(name, upperName); }

        /// <summary>The type's access (the same as Visibility).</summary>
        public AccessLevel TypeVisibility { get { return Visibility; } set { Visibility = value; } }

        /// <summary>How far the member checks got for the class (the same as ResolveStage).</summary>
        public int Stage { get { return ResolveStage; } set { ResolveStage = value; } }

        /// <summary>Set when MetaClassBuilder gave the MetaClass a class constructor.</summary>
        public bool HasClassConstructor { get; set; }

        /// <summary>A static class (the same as IsStatic).</summary>
        public bool IsClassMember { get { return IsStatic; } set { IsStatic = value; } }
    }

    public partial class FieldSymbol
    {
        /// <summary>A field the builders make for a property's, a constant's or a MetaClass's storage.</summary>
        public bool Abstract { get; set; }
    }

    public partial class MethodSymbol
    {
        /// <summary>The result parameter (the same as Result).</summary>
        public ParameterSymbol ResultInfo { get { return Result; } }
    }
}

namespace CodeModel
{
    public abstract partial class ElementBase2
    {
        /// <summary>The text of the source line a statement the builders made stands for (Session.Document.GetLine).</summary>
        public string SourceLine { get; set; }
    }
}

/// <summary>A source text split into lines.</summary>
public sealed class SourceDocument
{
    private readonly string[] lines;

    public SourceDocument(string text)
    {
        lines = text == null ? new string[0] : text.Replace("\r\n", "\n").Split('\n', '\r');
    }

    /// <summary>The text of the 1-based line; empty when the line is outside the text.</summary>
    public string GetLine(int line)
    {
        return line >= 1 && line <= lines.Length ? lines[line - 1] : "";
    }
}

namespace CoreModel
{
    public partial class TypeReference
    {
        /// <summary>The upper-case name lookups compare after the hash (the same as UpperName).</summary>
        public string Key { get { return UpperName; } }

        /// <summary>The type's kind code (the same as TypeCode), as SetTypeEmitter and FutureBridgeBuilder read it.</summary>
        public int Code { get { return TypeCode; } }
        public int OrdinalKind { get { return TypeCode; } }
    }

    public partial class Helpers
    {
        /// <summary>An ordinal kind code (the same as IsOrdinalCode).</summary>
        public static bool IsOrdinal(int kind) { return IsOrdinalCode(kind); }
    }

    public partial class ResolutionContext
    {
        /// <summary>The member whose body is resolved (the same as CurrentMember).</summary>
        public DisplayContext Frame { get { return CurrentMember; } }
    }
}

namespace Prirara.Compiler
{
    using CoreModel;

    public partial class EventDefinition
    {
        /// <summary>The name upper-cased, as lookups key it, and its hash.</summary>
        public string UpperName { get { return Helpers.ToUpperFast(Name); } }
        public int NameHash { get { return Helpers.GetStringHash(UpperName); } }

        /// <summary>A class (static) event (the same as IsStatic).</summary>
        public bool IsClassMember { get { return IsStatic; } set { IsStatic = value; } }
    }
}

/// <summary>The builders' names for a syntax element's place (Span).</summary>
public static class ElementBaseNames
{
    extension(Prirara.Compiler.ElementBase element)
    {
        public CoreModel.SourcePosition Location { get { return element.Span; } }
        public CoreModel.SourcePosition Position { get { return element.Span; } }
    }

    extension(Prirara.Compiler.ElementBaseWithMembers element)
    {
        public CoreModel.SourcePosition Location { get { return element.Span; } }
    }
}

/// <summary>MemberBuilder's name for a reported message's place (Position), which it moves to the member.</summary>
public static class CompilerMessageNames
{
    extension(Compiler.CompilerMessage message)
    {
        public CoreModel.SourcePosition Location { get { return message.Position; } }
    }
}

namespace CoreModel
{
    public partial class ArgumentList
    {
        /// <summary>The parameter each argument is bound to (the same as ParameterIndices).</summary>
        public int[] ArgumentMap { get { return ParameterIndices; } set { ParameterIndices = value; } }
    }
}

/// <summary>SetTypeEmitter's name for a single-value case label (its Low bound).</summary>
public static class CaseClauseNames
{
    extension(CaseClause clause)
    {
        public CoreModel.ExpressionNode Value { get { return clause.Low; } set { clause.Low = value; } }
    }
}

namespace CoreModel
{
    public partial class ConstantValue
    {
        /// <summary>The value as an unsigned 32-bit integer (the same as AsUInt32).</summary>
        public uint UIntValue { get { return AsUInt32; } set { AsUInt32 = value; } }
    }
}

namespace CoreModel
{
    public partial class ArgumentsNode
    {
        /// <summary>The array indexed (the same as ArrayOperand), as SetTypeEmitter sets it.</summary>
        public ExpressionNode Array { get { return ArrayOperand; } set { ArrayOperand = value; } }
    }

    public partial class ArrayAccessNode
    {
        /// <summary>The array type a new-array node makes (the same as Type).</summary>
        public TypeReference ResultType { get { return Type; } set { Type = value; } }
    }
}

namespace CoreModel
{
    public partial class SourcePosition
    {
        /// <summary>The start offset in the source text (the same as StartOffset).</summary>
        public int Offset { get { return StartOffset; } set { StartOffset = value; } }
    }
}

namespace CoreModel
{
    public partial class CallNode
    {
        /// <summary>The called name as written (the same as MethodName).</summary>
        public string SourceName { get { return MethodName; } set { MethodName = value; } }
    }

    public partial class ParameterSymbol
    {
        /// <summary>The parameter's name as written (the same as Name).</summary>
        public string SourceName { get { return Name; } }
    }
}
