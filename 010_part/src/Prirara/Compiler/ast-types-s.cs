/*
 * A statement list made of StatementItem entries, each holding a label, a qualified name and a
 * GenericVariance value. The list implements the code-node and display interfaces with fixed empty
 * answers. Also here are MessageContext, a name-keyed holder of field-access expressions, and two
 * small holder classes. The remaining classes are expression nodes; each reports a fixed ValueKind
 * and keeps its operands in settable properties. Constructors with arguments fill only some of the
 * slots and leave the rest null or default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using BranoMex.Prirara.Cirrus;
using BranoMex.Prirara.Cirrus.Implementation;
using CoreModel;
using CodeModel;

namespace Prirara.Compiler
{
	/// <summary>
	/// Nearly every interface member returns null, false or an empty string, or ignores writes;
	/// only the list contents, Count and Capacity carry data.
	/// </summary>
	public class StatementList : List<StatementItem>, SourceLocation, ICodeNode, INamedElement, DisplayContext
	{
		public StatementList()
		{
		}
		/// <summary>
		/// Writes three lines per item, each ended by '\n'. An item ("T", "Box.T", v) gives
		/// "T\nBox.T\n", then v's text and "\n". An empty list gives "".
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int i = 0; i < base.Count; i++)
			{
				StatementItem item = this[i];
				result.Append(item.Label);
				result.Append('\n');
				result.Append(item.QualifiedName);
				result.Append('\n');
				result.Append(item.Value);
				result.Append('\n');
			}
			return result.ToString();
		}
		public object Tag { get { return null; } set { } }
		public MemberKind Kind { get { return MemberKind.ParameterList; } }
		/// <summary>
		/// Name and QualifiedName are empty strings, while ContextName and Title below are null.
		/// </summary>
		public string Name { get { return ""; } }
		public string QualifiedName { get { return ""; } }
		/// <summary>
		/// Count and Capacity are the list's: ParserType numbers a generic type's name by Count
		/// ("Box`1") and checks its parameter names for duplicates over it.
		/// </summary>
		public new int Count { get { return base.Count; } }
		/// <summary>
		/// Through a StatementList reference Capacity is read-only; List's setter is reached only
		/// through the base type.
		/// </summary>
		public new int Capacity { get { return base.Capacity; } }
		public IAttributeData ResolveAttribute(int index)
		{
			return null;
		}
		public bool IsExternal { get { return false; } }
		public TypeReference SelfType { get { return null; } }
		public TypeReference DeclaringType { get { return null; } }
		public ItemList Declaration { get { return null; } }
		string DisplayContext.ContextName { get { return null; } }
		public string Title { get { return null; } }
		public TypeReference GetParameterType(int index)
		{
			return null;
		}
		public TypeReference GetResultType()
		{
			return null;
		}
		public TypeReference GetGenericArgument(int index)
		{
			return null;
		}
		public bool IsGenericContext { get { return false; } }
		public bool IsStatic { get { return false; } }
		public TypeReference GetLocalType(int index)
		{
			return null;
		}
		public ScopeList Getter { get { return null; } set { } }
		/// <summary>
		/// SelfType is always null, so Scope is always null too.
		/// </summary>
		public ClassSymbol Scope { get { return SelfType as ClassSymbol; } }
		/// <summary>
		/// Unlike the other nodes here, Span is null rather than a fresh SourcePosition.
		/// </summary>
		public SourcePosition Span { get { return null; } }
	}
	public partial class StatementItem
	{
		private string LabelValue;
		private string QualifiedNameValue;
		private GenericVariance VarianceValue;
		public StatementItem()
		{
		}
		/// <summary>
		/// Argument order is label, qualified name, variance, matching Label, QualifiedName and
		/// Value.
		/// </summary>
		public StatementItem(string label, string qualifiedName, GenericVariance value)
		{
			LabelValue = label;
			QualifiedNameValue = qualifiedName;
			VarianceValue = value;
		}
		public string Label { get { return LabelValue; } set { LabelValue = value; } }
		public string QualifiedName { get { return QualifiedNameValue; } set { QualifiedNameValue = value; } }
		public GenericVariance Value { get { return VarianceValue; } set { VarianceValue = value; } }
	}
}
namespace Prirara.Compiler.Validation
{
	/// <summary>
	/// Messages is created with the object and has no setter. It uses the default string comparer,
	/// so keys are ordinal and case-sensitive, and adding an existing key throws.
	/// </summary>
	public class MessageContext
	{
		private ClassSymbol ScopeValue;
		private TypeReference SourceValue;
		private Dictionary<string, FieldAccessExpression> MessagesValue = new Dictionary<string, FieldAccessExpression>();
		public MessageContext()
		{
		}
		public Dictionary<string, FieldAccessExpression> Messages { get { return MessagesValue; } }
		public ClassSymbol Scope { get { return ScopeValue; } set { ScopeValue = value; } }
		public TypeReference Source { get { return SourceValue; } set { SourceValue = value; } }
	}
}
namespace Prirara.Compiler
{
	/// <summary>
	/// Pairs a call node with a method definition; both start null.
	/// </summary>
	public class ResolvedReference
	{
		private CallNode DeclarationValue;
		private MethodDefinition OwnerValue;
		public ResolvedReference()
		{
		}
		public CallNode Declaration { get { return DeclarationValue; } set { DeclarationValue = value; } }
		public MethodDefinition Owner { get { return OwnerValue; } set { OwnerValue = value; } }
	}
	public class DeclarationInfo
	{
		private ExpressionNode TargetValue;
		private FieldSymbol LocationValue;
		public DeclarationInfo()
		{
		}
		/// <summary>
		/// Only Target is set here; Location stays null until assigned.
		/// </summary>
		public DeclarationInfo(ExpressionNode target)
		{
			TargetValue = target;
		}
		public ExpressionNode Target { get { return TargetValue; } set { TargetValue = value; } }
		public FieldSymbol Location { get { return LocationValue; } set { LocationValue = value; } }
	}
	/// <summary>
	/// Holds only the two operands; no operator is stored on this node.
	/// </summary>
	public sealed class BinaryExpression : ExpressionNode
	{
		private ExpressionNode LeftValue;
		private ExpressionNode RightValue;
		public BinaryExpression()
		{
		}
		public override ValueKind ValueKind { get { return ValueKind.Binary; } }
		public BinaryExpression(ExpressionNode left, ExpressionNode right)
		{
			LeftValue = left;
			RightValue = right;
		}
		public ExpressionNode Left { get { return LeftValue; } set { LeftValue = value; } }
		public ExpressionNode Right { get { return RightValue; } set { RightValue = value; } }
	}
	/// <summary>
	/// A node whose ValueKind is ChainedComparison. The five-argument constructor sets everything
	/// except Location and Result, which start null.
	/// </summary>
	public sealed class ConditionalExpression2 : ExpressionNode
	{
		private ExpressionNode ConditionValue;
		private ExpressionNode WhenTrueValue;
		private ExpressionNode WhenFalseValue;
		private OperatorKind TrueTypeValue;
		private OperatorKind FalseTypeValue;
		private ArgumentItem LocationValue;
		private ExpressionNode ResultValue;
		public ConditionalExpression2()
		{
		}
		public ConditionalExpression2(ExpressionNode condition, ExpressionNode whenTrue, ExpressionNode whenFalse, OperatorKind trueType, OperatorKind falseType)
		{
			ConditionValue = condition;
			WhenTrueValue = whenTrue;
			WhenFalseValue = whenFalse;
			TrueTypeValue = trueType;
			FalseTypeValue = falseType;
		}
		public override ValueKind ValueKind { get { return ValueKind.ChainedComparison; } }
		public ExpressionNode Condition { get { return ConditionValue; } set { ConditionValue = value; } }
		public ExpressionNode WhenTrue { get { return WhenTrueValue; } set { WhenTrueValue = value; } }
		public ExpressionNode WhenFalse { get { return WhenFalseValue; } set { WhenFalseValue = value; } }
		/// <summary>The operators of a range test left op1 middle op2 right (the first and the second).</summary>
		public OperatorKind TrueType { get { return TrueTypeValue; } set { TrueTypeValue = value; } }
		public OperatorKind FalseType { get { return FalseTypeValue; } set { FalseTypeValue = value; } }
		public ArgumentItem Location { get { return LocationValue; } set { LocationValue = value; } }
		public ExpressionNode Result { get { return ResultValue; } set { ResultValue = value; } }
	}
	public abstract partial class TypedExpression : ExpressionNode
	{
		private ExpressionNode ExpressionValue;
		private ExpressionNode ConvertedValue;
		protected TypedExpression()
		{
		}
		public ExpressionNode Expression { get { return ExpressionValue; } set { ExpressionValue = value; } }
		public ExpressionNode Converted { get { return ConvertedValue; } set { ConvertedValue = value; } }
	}
	/// <summary>
	/// Elements is an untyped ArrayList created with the node and never replaced, so it can hold
	/// any object.
	/// </summary>
	public sealed class ArrayExpression2 : TypedExpression
	{
		private ArrayList ElementsValue = new ArrayList();
		public ArrayExpression2()
		{
		}
		public ArrayList Elements { get { return ElementsValue; } }
		public override ValueKind ValueKind { get { return ValueKind.Array; } }
	}
	public sealed partial class StringExpression : TypedExpression
	{
		private string TextValue;
		private string FormatValue;
		public StringExpression()
		{
		}
		public override ValueKind ValueKind { get { return ValueKind.String; } }
		public string Text { get { return TextValue; } set { TextValue = value; } }
		public string Format { get { return FormatValue; } set { FormatValue = value; } }
	}
	/// <summary>
	/// IsAsync is false, and Body and Parameters are null, until assigned.
	/// </summary>
	public sealed class LambdaExpression : TypedExpression
	{
		private NamedArgumentList BodyValue;
		private bool IsAsyncValue;
		private ArgumentList ParametersValue;
		public LambdaExpression()
		{
		}
		public override ValueKind ValueKind { get { return ValueKind.Lambda; } }
		public NamedArgumentList Body { get { return BodyValue; } set { BodyValue = value; } }
		public bool IsAsync { get { return IsAsyncValue; } set { IsAsyncValue = value; } }
		public ArgumentList Parameters { get { return ParametersValue; } set { ParametersValue = value; } }
	}
	public sealed class CastExpression : ExpressionNode
	{
		private ExpressionNode OperandValue;
		private MethodSymbol TargetTypeValue;
		private TypeReference TypeValue;
		public override ValueKind ValueKind { get { return ValueKind.Cast; } }
		public CastExpression()
		{
		}
		/// <summary>
		/// This constructor sets only Operand and Type; TargetType, a MethodSymbol, stays null.
		/// </summary>
		public CastExpression(ExpressionNode operand, TypeReference type)
		{
			OperandValue = operand;
			TypeValue = type;
		}
		public ExpressionNode Operand { get { return OperandValue; } set { OperandValue = value; } }
		public MethodSymbol TargetType { get { return TargetTypeValue; } set { TargetTypeValue = value; } }
		public TypeReference Type { get { return TypeValue; } set { TypeValue = value; } }
	}
	public sealed class MemberAccessExpression : ExpressionNode
	{
		private ExpressionNode TargetValue;
		private ArrayExpression MemberValue;
		public MemberAccessExpression()
		{
		}
		public ExpressionNode Target { get { return TargetValue; } set { TargetValue = value; } }
		public ArrayExpression Member { get { return MemberValue; } set { MemberValue = value; } }
		public override ValueKind ValueKind { get { return ValueKind.In; } }
	}
	public sealed class NullExpression : ExpressionNode
	{
		public NullExpression()
		{
		}
		public override ValueKind ValueKind { get { return ValueKind.Self; } }
	}
	public sealed class LocalVariableExpression : ExpressionNode
	{
		private TypeReference TypeValue;
		public LocalVariableExpression()
		{
		}
		public override ValueKind ValueKind { get { return ValueKind.LocalVariable; } }
		/// <summary>
		/// The span argument is not stored: the node's own Span, reached through the base class, is
		/// filled with CopyFrom.
		/// </summary>
		public LocalVariableExpression(SourcePosition span, TypeReference type)
		{
			this.Span.CopyFrom(span);
			TypeValue = type;
		}
		public TypeReference Type { get { return TypeValue; } set { TypeValue = value; } }
	}
	public sealed class ParameterExpression : ExpressionNode
	{
		private TypeReference TypeValue;
		public ParameterExpression()
		{
		}
		public ParameterExpression(TypeReference type)
		{
			TypeValue = type;
		}
		public override ValueKind ValueKind { get { return ValueKind.Parameter; } }
		public TypeReference Type { get { return TypeValue; } set { TypeValue = value; } }
	}
	public sealed class CallExpression : ExpressionNode
	{
		private MethodSymbol CalleeValue;
		private TypeReference ReceiverValue;
		private IList<TypeReference> ArgumentsValue;
		public override ValueKind ValueKind { get { return ValueKind.MethodOf; } }
		public CallExpression()
		{
		}
		public MethodSymbol Callee { get { return CalleeValue; } set { CalleeValue = value; } }
		public CallExpression(MethodSymbol callee)
		{
			CalleeValue = callee;
		}
		public TypeReference Receiver { get { return ReceiverValue; } set { ReceiverValue = value; } }
		public IList<TypeReference> Arguments { get { return ArgumentsValue; } set { ArgumentsValue = value; } }
		/// <summary>
		/// The argument list is kept as the given reference, so later changes to that list show
		/// through Arguments.
		/// </summary>
		public CallExpression(MethodSymbol callee, TypeReference receiver, IList<TypeReference> arguments)
		{
			CalleeValue = callee;
			ReceiverValue = receiver;
			ArgumentsValue = arguments;
		}
	}
	public sealed class IndexExpression : ExpressionNode
	{
		private MethodSymbol TargetValue;
		private TypeReference IndexValue;
		public override ValueKind ValueKind { get { return ValueKind.Index; } }
		public IndexExpression()
		{
		}
		public MethodSymbol Target { get { return TargetValue; } set { TargetValue = value; } }
		public TypeReference Index { get { return IndexValue; } set { IndexValue = value; } }
		/// <summary>
		/// Parameters come in the order index, target, the reverse of the property order.
		/// </summary>
		public IndexExpression(TypeReference index, MethodSymbol target)
		{
			TargetValue = target;
			IndexValue = index;
		}
	}
	public sealed class AssignmentExpression : ExpressionNode
	{
		private TypeReference TargetValue;
		private FieldSymbol ValueValue;
		public override ValueKind ValueKind { get { return ValueKind.FieldOf; } }
		public AssignmentExpression()
		{
		}
		/// <summary>
		/// Parameters are target type, then field, with ValueKind FieldOf.
		/// </summary>
		public AssignmentExpression(TypeReference target, FieldSymbol value)
		{
			ValueValue = value;
			TargetValue = target;
		}
		public TypeReference Target { get { return TargetValue; } set { TargetValue = value; } }
		public FieldSymbol Value { get { return ValueValue; } set { ValueValue = value; } }
	}
	/// <summary>
	/// The only expression class here that is not sealed. It holds just a type, which is null for
	/// the parameterless constructor.
	/// </summary>
	public class ReturnExpression : ExpressionNode
	{
		private TypeReference TypeValue;
		public ReturnExpression()
		{
		}
		public ReturnExpression(TypeReference type)
		{
			TypeValue = type;
		}
		public override ValueKind ValueKind { get { return ValueKind.Return; } }
		public TypeReference Type { get { return TypeValue; } set { TypeValue = value; } }
	}
}
