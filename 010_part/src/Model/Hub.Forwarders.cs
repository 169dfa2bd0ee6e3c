// The names the hub's resolvers (TypeResolver, MemberResolver, MemberResolver2,
// DocCommentResolver) read on the model, forwarding to the members that hold them.
namespace CoreModel
{
    public partial class MethodDefinition
    {
        private ParameterSymbol result;

        /// <summary>A method body's scope is a method's (TypeResolver switches on it).</summary>
        MemberKind DisplayContext.Kind { get { return MemberKind.Method; } }

        /// <summary>
        /// The result as the resolvers and binders read it (Result.Type): the declared result type
        /// the parsers write in Parameters.ResultType; null for a procedure.
        /// </summary>
        public override ParameterSymbol Result
        {
            get { return result ?? (result = new SignatureResult(Parameters)); }
            set { Parameters.ResultType = value == null ? null : value.Type; }
        }

        /// <summary>A signature's result type seen as a parameter.</summary>
        private sealed class SignatureResult : ParameterSymbol
        {
            private readonly ItemList signature;

            public SignatureResult(ItemList signature) : base(null, null)
            {
                this.signature = signature;
            }

            public override TypeReference Type
            {
                get { return signature == null ? null : signature.ResultType; }
                set { if (signature != null) signature.ResultType = value; }
            }
        }
    }

    public abstract partial class ValidatorBase
    {
        /// <summary>Whether assert calls (CallKind.Conditional) stay in the code (AssertEnabled).</summary>
        public bool KeepConditionalCalls { get { return AssertEnabled; } }

        /// <summary>A future's value read where a plain value is wanted (BindDelegateInvoke), as ExpressionParser2 names it.</summary>
        public ExpressionNode ResolveFuture(DisplayContext context, ExpressionNode future, TypeReference futureType)
        {
            return BindDelegateInvoke(context, future, futureType);
        }
    }

    public partial class TypeReference
    {
        /// <summary>The kind a constant of this type holds its value as (ConstantValue's: 202 for an array, else TypeCode).</summary>
        public int ConstantTypeCode { get { return IsArray ? 202 : TypeCode; } }
    }

    public partial class ModifiedType
    {
        /// <summary>The modifier only wraps SubType (a nullable marker): a constant's value is typed by SubType.</summary>
        public bool IsWrapper { get { return IsNullableModifier; } }
    }

    public sealed partial class Helpers
    {
        /// <summary>&lt;, &lt;=, &gt; or &gt;=: the comparisons ExpressionParser chains into a range (a &lt; b &lt; c).</summary>
        public static bool IsRelationalOperator(OperatorKind op)
        {
            return op == OperatorKind.Less || op == OperatorKind.LessOrEqual || op == OperatorKind.Greater || op == OperatorKind.GreaterOrEqual;
        }

        /// <summary>A documentation reference's name as the lookups key it: upper-case, as written.</summary>
        public static string UnqualifiedNameWithSpecialization(string name)
        {
            return ToUpperSimple(name);
        }
    }

    /// <summary>
    /// A property or an event of a type as MemberResolver reads one an interface accessor belongs
    /// to (IPropertySymbol/IEventSymbol): the declaring member's name, type and accessors.
    /// </summary>
    public static class TypeMemberSymbols
    {
        extension(IProperty property)
        {
            public string Name { get { return ((MemberDefinition)property).Name; } }
            public string UpperName { get { return Helpers.ToUpperFast(((MemberDefinition)property).Name); } }

            /// <summary>The write accessor (ImplementedAccessor).</summary>
            public MethodSymbol WriteMethod { get { return property.ImplementedAccessor; } }

            /// <summary>The property's type, as a method's Result holds it.</summary>
            public ParameterSymbol Result { get { return new ParameterSymbol(null, ((IMemberRef)property).ReturnType); } }
            public int ParameterCount { get { return ((IParameterizedMember)property).ParameterCount; } }
            public ParameterSymbol GetParameter(int index) { return ((IParameterizedMember)property).GetParameter(index); }
        }

        extension(IEvent @event)
        {
            public string Name { get { return ((MemberDefinition)@event).Name; } }
            public string UpperName { get { return Helpers.ToUpperFast(((MemberDefinition)@event).Name); } }
            public TypeReference EventType { get { return ((IMemberRef)@event).ReturnType; } }

            /// <summary>The add accessor (AddMethod) and the remove accessor (SetMethod).</summary>
            public MethodSymbol Adder { get { return @event.AddMethod; } }
            public MethodSymbol Remover { get { return @event.SetMethod; } }
        }
    }
}

/// <summary>The metaclass members MetaClassBuilder gives a class, as the resolvers look them up.</summary>
internal static class MetaClassHelper
{
    /// <summary>The class's parameterless GetMetaClass, which answers an instance's metaclass singleton; null when it has none.</summary>
    public static CoreModel.MethodSymbol GetInstanceGetter(CoreModel.TypeReference type)
    {
        CoreModel.MethodList methods = new CoreModel.MethodList();
        type.GetMethods(CoreModel.TypeFindMethodsMask.All, "GETMETACLASS", methods);
        for (int i = 0; i < methods.Count; i++)
        {
            if (methods.GetItem(i).ParameterCount == 0) return methods.GetItem(i);
        }
        return null;
    }
}

public sealed partial class ClassContainer
{
    /// <summary>The type parameters' upper-case keys (UpperNames) and names as written (Names).</summary>
    public System.Collections.Specialized.StringCollection ParameterKeys { get { return UpperNames; } }
    public System.Collections.Specialized.StringCollection ParameterNames { get { return Names; } }

    /// <summary>The class whose member the parameters belong to (Parent).</summary>
    public CoreModel.TypeReference DeclaringType { get { return Parent; } }
}

namespace Prirara.Compiler
{
    public sealed partial class PropertyDefinition
    {
        /// <summary>The property's type as a signature's result.</summary>
        CoreModel.ParameterSymbol CoreModel.IParameterizedMember.Result { get { return new CoreModel.ParameterSymbol(null, ReturnType); } }
    }
}

namespace CodeModel
{
    /// <summary>An anonymous method as a delegate's signature: its result (b6's TypeBuilders.Forwarders.cs gives its parameters).</summary>
    public sealed partial class TypeSymbol
    {
        public CoreModel.ParameterSymbol Result { get { return new CoreModel.ParameterSymbol(null, MemberList.ResultType); } }
    }
}

