// Names the parsers (DeclarationParser, ExpressionParser2, ExpressionParser.____) call on the core
// model, forwarding to the members that hold the same thing.
namespace ڄ
{
    public abstract partial class TypeReference
    {
        /// <summary>
        /// A nested type by the visibility names DeclarationParser gives the lookup: All sees every
        /// nested type (as code of the type itself does), any other a plain lookup.
        /// </summary>
        public TypeReference GetNestedClass(MemberVisibility visibility, string name)
        {
            return GetNestedClass(visibility == MemberVisibility.All ? TypeFindMethodsMask.SameType : TypeFindMethodsMask.None, name);
        }

        /// <summary>An enum's underlying type: the type of its instance field value__ (null for no enum).</summary>
        public TypeReference EnumBaseType
        {
            get
            {
                if (!IsEnum) return null;
                FieldSymbol valueField = GetVar(TypeFindMethodsMask.SameType, "VALUE__");
                return valueField == null ? null : valueField.FieldType;
            }
        }
    }

    public abstract partial class IMemberRef
    {
        /// <summary>The member's kind (the same as Kind).</summary>
        public MemberKind MemberKind { get { return Kind; } }
    }

    public abstract partial class ExpressionRef
    {
        /// <summary>The expression this one hangs on (the same as Parent).</summary>
        public ExpressionNode Expression { get { return Parent; } set { Parent = value; } }
    }

    public partial class ArrayType
    {
        /// <summary>The element type (the same as ElementType).</summary>
        public TypeReference ItemType { get { return ElementType; } }
    }

    public static class SourceLocationPositions
    {
        extension(SourceLocation location)
        {
            /// <summary>The file position a location stands for (a position itself, or a node's).</summary>
            public SourcePosition Position
            {
                get
                {
                    SourcePosition position = location as SourcePosition;
                    if (position != null) return position;
                    ExpressionNode node = location as ExpressionNode;
                    return node == null ? null : node.Position;
                }
            }

            /// <summary>The same as Position, as DeclarationParser names it.</summary>
            public SourcePosition Span { get { return location.Position; } }
        }
    }
}

namespace CodeModel
{
    public partial class ArgumentItem
    {
        /// <summary>How the argument's value is passed (the same as MethodKind; Copy for a copied value type).</summary>
        public ڄ.MethodKind CopyKind { get { return MethodKind; } set { MethodKind = value; } }
    }
}

namespace ڄ
{
    public abstract partial class ValidatorBase
    {
        /// <summary>Whether a value of type source may be used where target is expected (IsCompatibleWith).</summary>
        public bool IsCompatible(TypeReference target, TypeReference source)
        {
            return IsCompatibleWith(target, source);
        }

        /// <summary>_/ExpressionParser.cs's name for IsCompatibleWith(target, source, tags, allowWidening).</summary>
        public bool س(TypeReference target, TypeReference source, System.Collections.Generic.IList<TypeReference> tags, bool allowWidening)
        {
            return IsCompatibleWith(target, source, tags, allowWidening);
        }
    }

    public partial class ArrayExpression
    {
        /// <summary>The list's items are pairs (a :: b), as _/ExpressionParser.cs marks them.</summary>
        public bool ጮ { get; set; }
    }

    public partial class BinaryNode
    {
        /// <summary>The first operand (the same as Left), where ExpressionParser2 points a statement's error.</summary>
        public ExpressionNode Operand { get { return Left; } set { Left = value; } }
    }

    public partial class CallNode
    {
        /// <summary>The element type of the array a CallKind.NewArray call creates.</summary>
        public TypeReference ArrayItemType { get; set; }
    }
}

/// <summary>A parameter list owns the attributes of its method's result (ValidateAttributes' member).</summary>
public sealed partial class ItemList : ڄ.SymbolOwner
{
    ڄ.MemberKind ڄ.SymbolOwner.Accessibility { get { return Kind; } }
    string ڄ.SymbolOwner.NameWithCase { get { return Text; } }
}

namespace ڄ
{
    /// <summary>
    /// new X...: the head of a creation chain (Next holds the created type's name parts, Expression
    /// a target already resolved); the printer shows it as "new ", the resolver
    /// (PriraraCompiler.RoslynExpressions) resolves the name with static-only rules.
    /// </summary>
    public sealed class DelegateReference : Prirara.Compiler.TypedExpression
    {
        public override ValueKind ValueKind { get { return ValueKind.New; } }
    }
}
