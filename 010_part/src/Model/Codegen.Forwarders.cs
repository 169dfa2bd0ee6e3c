// The names the code generator (App/Codegen/*) reads the model under, each forwarding to the
// member that holds it.

namespace CoreModel
{
    public abstract partial class ValidatorBase
    {
        /// <summary>MainCode's name for BindDelegateInvoke: a future's value read through its Invoke.</summary>
        public ExpressionNode UnwrapFuture(DisplayContext context, ExpressionNode value, TypeReference futureType)
        {
            return BindDelegateInvoke(context, value, futureType);
        }

        /// <summary>MainCode's name for TryBindValue: an array literal of a parallel query made one (AsParallel).</summary>
        public bool ApplyConversion(MethodDefinition method, ref ExpressionNode value, TypeReference elementType)
        {
            return TryBindValue(method, ref value, elementType);
        }
    }

    public partial class MethodSymbol
    {
        /// <summary>
        /// Calls to the method are left out (ExpressionEmitter skips an assignment from one): an
        /// aspect emptied the source method's body (IsEmptyBody).
        /// </summary>
        public bool IsOmitted
        {
            get
            {
                MethodDefinition definition = this as MethodDefinition;
                return definition != null && definition.IsEmptyBody;
            }
        }
    }

    public partial class ArrayExpression
    {
        /// <summary>
        /// The literal's items are changed after it is built, so the code generator keeps it out of
        /// a shared read-only blob (TryEmitStaticBlob); no pass of this build marks one.
        /// </summary>
        public bool IsModified { get; set; }
    }

    public static class SymbolOwnerCodegen
    {
        extension(SymbolOwner owner)
        {
            /// <summary>The type of a named argument's member (ILMethods): a field's type, a typed member's type.</summary>
            public TypeReference MemberType
            {
                get
                {
                    FieldSymbol symbol = owner as FieldSymbol;
                    if (symbol != null)
                    {
                        return symbol.FieldType;
                    }
                    TypedSymbol typed = owner as TypedSymbol;
                    return typed == null ? null : typed.Type;
                }
            }
        }
    }
}
