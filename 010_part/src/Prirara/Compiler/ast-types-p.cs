/*
 * Model nodes for properties and events, plus small node and value classes. PropertyDefinition and
 * EventDefinition own accessor MethodDefinitions and keep each accessor's OwnerMember pointing
 * back at the owning node. PropertyDefinition also answers DisplayContext queries from its
 * parameter list and declaring type. ElementBase, ElementBaseWithMembers, ConstantExpression and
 * ScopeBlock each create their own SourcePosition when constructed. ConstantValue is an expression
 * node holding a type, a member kind and two names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;

using BranoMex.Prirara.Cirrus;
using BranoMex.Prirara.Cirrus.Implementation;
using CoreModel;
using CodeModel;
using IProperty = CoreModel.IProperty;
using IEvent = CoreModel.IEvent;

namespace Prirara.Compiler
{
	public sealed partial class PropertyDefinition : IMemberRef, SourceLocation, ICodeNode, INamedElement, IParameterizedMember, ITypeMember, IProperty, DisplayContext
	{
		internal TypeScope parentType;
		private IMethodSignature SignatureValue;
		private ScopeList GetterValue;
		private AttributeList GetterBodyValue;
		private AttributeList SetterBodyValue;
		private ExpressionNode DocumentationValue;
		private ElementBase DeclaringScopeValue;
		private MethodDefinition ContainingTypeValue;
		private ElementBase ImplementedScopeValue;
		private MethodDefinition ExplicitOwnerValue;
		private MethodFlags AttributesValue;
		private ItemList ParametersValue;
		private bool IsStaticValue;
		private bool IsVirtualValue;
		private bool IsOverrideValue;
		private ExpressionNode ImplementsValue;
		private ExpressionNode ImplementsAccessorValue;
		private bool IsAbstractValue;
		private bool IsSealedValue;
		/// <summary>
		/// Gives Title, ": " and the display name of the parameter list's result type; a property
		/// titled "Item" typed int yields "Item: " followed by that display name.
		/// </summary>
		public override string ToString()
		{
			return String.Concat("", Title, ": ", Helpers.GetDisplayTypeName(Parameters.ResultType));
		}
		public override MemberKind Kind { get { return MemberKind.Property; } }
		public IMethodSignature Signature { get { return SignatureValue; } set { SignatureValue = value; } }
		public ScopeList Getter { get { return GetterValue; } set { GetterValue = value; } }
		public AttributeList GetterBody { get { return GetterBodyValue; } set { GetterBodyValue = value; } }
		public AttributeList SetterBody { get { return SetterBodyValue; } set { SetterBodyValue = value; } }
		public ExpressionNode Documentation { get { return DocumentationValue; } set { DocumentationValue = value; } }
		public AccessLevel Accessibility { get { return AccessibilityValue; } set { AccessibilityValue = value; } }
		public AccessLevel SetterAccessibility { get { return SetterAccessibilityValue; } set { SetterAccessibilityValue = value; } }
		public ElementBase DeclaringScope { get { return DeclaringScopeValue; } set { DeclaringScopeValue = value; } }
		/// <summary>
		/// Keeps the back-link in step with the field: the old method's OwnerMember is cleared
		/// first, then the new method's is set to this. Null detaches. Assigning the same method
		/// again clears and then relinks it, so it ends up linked.
		/// </summary>
		public MethodDefinition ContainingType
		{
			get
			{
				return ContainingTypeValue;
			}
			set
			{
				if (ContainingTypeValue != null)
				{
					// OwnerMember is a single slot. If one MethodDefinition is assigned both here
					// and to ExplicitOwner, replacing either one clears the back-link that the
					// other still relies on.
					ContainingTypeValue.OwnerMember = null;
				}
				ContainingTypeValue = value;
				if (ContainingTypeValue != null)
				{
					ContainingTypeValue.OwnerMember = this;
				}
			}
		}
		public ElementBase ImplementedScope { get { return ImplementedScopeValue; } set { ImplementedScopeValue = value; } }
		/// <summary>
		/// Same back-link pattern as ContainingType. The value is also exposed read-only as
		/// ImplementedAccessor.
		/// </summary>
		public MethodDefinition ExplicitOwner
		{
			get
			{
				return ExplicitOwnerValue;
			}
			set
			{
				if (ExplicitOwnerValue != null)
				{
					ExplicitOwnerValue.OwnerMember = null;
				}
				ExplicitOwnerValue = value;
				if (ExplicitOwnerValue != null)
				{
					ExplicitOwnerValue.OwnerMember = this;
				}
			}
		}
		public MethodFlags Attributes { get { return AttributesValue; } set { AttributesValue = value; } }
		/// <summary>
		/// There is no setter. The list is built in the constructor with this node as its owner, so
		/// it is never null.
		/// </summary>
		public ItemList Parameters { get { return ParametersValue; } }
		public override bool IsStatic { get { return IsStaticValue; } set { IsStaticValue = value; } }
		public bool IsVirtual { get { return IsVirtualValue; } set { IsVirtualValue = value; } }
		public bool IsOverride { get { return IsOverrideValue; } set { IsOverrideValue = value; } }
		public ExpressionNode Implements { get { return ImplementsValue; } set { ImplementsValue = value; } }
		public ExpressionNode ImplementsAccessor { get { return ImplementsAccessorValue; } set { ImplementsAccessorValue = value; } }
		/// <summary>
		/// The getter's access level is the property's (the parser sets it); the setter's stays
		/// unspecified until MemberBuilder gives it the property's.
		/// </summary>
		private AccessLevel AccessibilityValue = AccessLevel.Default;
		private AccessLevel SetterAccessibilityValue = AccessLevel.Unspecified;
		/// <summary>
		/// The base constructor receives the owning class. Only the parameter list is created here;
		/// the accessors, body lists and flags start at their defaults.
		/// </summary>
		public PropertyDefinition(ClassSymbol owner) : base(owner)
		{
			ParametersValue = new ItemList(this);
		}
		/// <summary>
		/// Indexes the parameter list directly; valid indexes run from 0 to ParameterCount - 1.
		/// </summary>
		public IParameterInfo GetParameter(int index)
		{
			return ParametersValue[index];
		}
		public int ParameterCount { get { return ParametersValue.Count; } }
		ParameterSymbol IParameterizedMember.GetParameter(int index) { return ParametersValue[index]; }
		/// <summary>
		/// The interface's read method is whatever ContainingType currently holds, including null.
		/// </summary>
		MethodSymbol IProperty.ReadMethod { get { return ContainingTypeValue; } }
		public IParameterInfo ParameterList { get { return ParametersValue; } }
		public MethodSymbol ImplementedAccessor { get { return ExplicitOwnerValue; } }
		public bool IsAbstract { get { return IsAbstractValue; } set { IsAbstractValue = value; } }
		public bool IsSealed { get { return IsSealedValue; } set { IsSealedValue = value; } }
		bool DisplayContext.IsExternal { get { return IsExternal; } }
		/// <summary>
		/// A declaring type with no generic parameters is returned itself. One with, say, one
		/// parameter returns its SelfType instead.
		/// </summary>
		TypeReference DisplayContext.SelfType
		{
			get
			{
				if (DeclaringType.GenericParameterCount == 0)
				{
					return DeclaringType;
				}
				return DeclaringType.SelfType;
			}
		}
		string DisplayContext.ContextName { get { return QualifiedName; } }
		ClassSymbol DisplayContext.Scope { get { return DeclaringType; } }
		/// <summary>
		/// The property reports itself as not generic; generic argument and local lookups below
		/// return null for every index.
		/// </summary>
		bool DisplayContext.IsGenericContext { get { return false; } }
		TypeReference DisplayContext.GetParameterType(int index)
		{
			return ParametersValue[index].Type;
		}
		TypeReference DisplayContext.GetResultType()
		{
			return ParametersValue.ResultType;
		}
		TypeReference DisplayContext.GetGenericArgument(int index)
		{
			return null;
		}
		TypeReference DisplayContext.GetLocalType(int index)
		{
			return null;
		}
		/// <summary>
		/// ReturnType is read from the parameter list's Declaration, while ToString uses its
		/// ResultType.
		/// </summary>
		public override TypeReference ReturnType { get { return ParameterList.Declaration; } }
	}
	/// <summary>
	/// The span is created once in the constructor and has no setter, so positions are changed in
	/// place on that instance and are never replaced.
	/// </summary>
	public abstract class ElementBase : SourceLocation
	{
		private SourcePosition SpanValue;
		protected ElementBase()
		{
			SpanValue = new SourcePosition();
		}
		public SourcePosition Span { get { return SpanValue; } }
	}
	public partial class EventDefinition : IMemberRef, ICodeNode, INamedElement, ITypeMember, IEvent
	{
		private MethodDefinition GetterValue;
		private MethodDefinition SetterValue;
		private MethodDefinition AdderValue;
		private bool IsStaticValue;
		private TypeReference EventTypeValue;
		private ElementBaseWithMembers EventBodyValue;
		private MethodFlags AttributesValue;
		private bool IsOverrideValue;
		private ExpressionNode DocumentationValue;
		public override string ToString()
		{
			return String.Concat("", Title, ": ", Helpers.GetDisplayTypeName(EventType));
		}
		public override MemberKind Kind { get { return MemberKind.Event; } }
		/// <summary>
		/// Getter, Setter and Adder each repeat the unlink-then-link pattern on OwnerMember. A null
		/// value only unlinks the previous accessor.
		/// </summary>
		public MethodDefinition Getter
		{
			get
			{
				return GetterValue;
			}
			set
			{
				if (GetterValue != null)
				{
					GetterValue.OwnerMember = null;
				}
				GetterValue = value;
				if (GetterValue != null)
				{
					GetterValue.OwnerMember = this;
				}
			}
		}
		public MethodDefinition Setter
		{
			get
			{
				return SetterValue;
			}
			set
			{
				if (SetterValue != null)
				{
					SetterValue.OwnerMember = null;
				}
				SetterValue = value;
				if (SetterValue != null)
				{
					SetterValue.OwnerMember = this;
				}
			}
		}
		public MethodDefinition Adder
		{
			get
			{
				return AdderValue;
			}
			set
			{
				if (AdderValue != null)
				{
					AdderValue.OwnerMember = null;
				}
				AdderValue = value;
				if (AdderValue != null)
				{
					AdderValue.OwnerMember = this;
				}
			}
		}
		public override bool IsStatic { get { return IsStaticValue; } set { IsStaticValue = value; } }
		public TypeReference EventType { get { return EventTypeValue; } set { EventTypeValue = value; } }
		public ElementBaseWithMembers EventBody { get { return EventBodyValue; } set { EventBodyValue = value; } }
		public MethodFlags Attributes { get { return AttributesValue; } set { AttributesValue = value; } }
		public bool IsOverride { get { return IsOverrideValue; } set { IsOverrideValue = value; } }
		public ExpressionNode Documentation { get { return DocumentationValue; } set { DocumentationValue = value; } }
		public EventDefinition(ClassSymbol owner) : base(owner)
		{
		}
		/// <summary>
		/// The IEvent accessor members map to Getter, Adder and Setter in that order of names.
		/// </summary>
		MethodSymbol IEvent.GetMethod { get { return GetterValue; } }
		MethodSymbol IEvent.AddMethod { get { return AdderValue; } }
		MethodSymbol IEvent.SetMethod { get { return SetterValue; } }
		public override TypeReference ReturnType { get { return EventType; } }
	}
	/// <summary>
	/// Same span pattern as ElementBase, but this class does not implement SourceLocation.
	/// </summary>
	public abstract class ElementBaseWithMembers
	{
		private SourcePosition SpanValue;
		protected ElementBaseWithMembers()
		{
			SpanValue = new SourcePosition();
		}
		public SourcePosition Span { get { return SpanValue; } }
	}
	public partial class ConstantExpression : SourceLocation, ICodeNode, INamedElement
	{
		private MemberDefinition OwnerValue;
		private ConstantExpression NextValue;
		private MethodSymbol ContainerValue;
		private TypeReference ValueTypeValue;
		private ConstantValue TargetValue;
		private SourcePosition SpanValue;
		private ExpressionNode OperandValue;
		private AccessorKind ModifierValue;
		private AccessLevel VisibilityValue;
		public int Length { get { return 0; } }
		public ConstantExpression Next { get { return NextValue; } set { NextValue = value; } }
		/// <summary>
		/// Defaults: Visibility is Default and Modifier is None until set.
		/// </summary>
		public ConstantExpression()
		{
			SpanValue = new SourcePosition();
			VisibilityValue = AccessLevel.Default;
			ModifierValue = AccessorKind.None;
		}
		public AccessLevel Visibility { get { return VisibilityValue; } set { VisibilityValue = value; } }
		public AccessorKind Modifier { get { return ModifierValue; } set { ModifierValue = value; } }
		public TypeReference ValueType { get { return ValueTypeValue; } set { ValueTypeValue = value; } }
		public ConstantValue Target { get { return TargetValue; } set { TargetValue = value; } }
		public ExpressionNode Operand { get { return OperandValue; } set { OperandValue = value; } }
		public SourcePosition Span { get { return SpanValue; } }
		public MemberDefinition Owner { get { return OwnerValue; } set { OwnerValue = value; } }
		public MethodSymbol Container { get { return ContainerValue; } set { ContainerValue = value; } }
		/// <summary>
		/// Writes to Tag are discarded; reading it always gives null.
		/// </summary>
		public object Tag { get { return null; } set { } }
		public MemberKind Kind { get { return MemberKind.Parameter; } }
		public string Name { get { return null; } }
		public string QualifiedName { get { return null; } }
		public int Count { get { return 0; } }
		public IAttributeData ResolveAttribute(int index)
		{
			return null;
		}
	}
	/// <summary>
	/// Expression node whose ValueKind is NamedConstant. All four constructor values stay writable
	/// afterwards.
	/// </summary>
	public sealed class ConstantValue : ExpressionNode
	{
		private TypeReference TypeValue;
		private string NameValue;
		private string QualifiedNameValue;
		private MemberKind KindValue;
		public override ValueKind ValueKind { get { return ValueKind.NamedConstant; } }
		/// <summary>
		/// Argument order is type, kind, name, then qualified name, not the order of the fields.
		/// </summary>
		public ConstantValue(TypeReference type, MemberKind kind, string name, string qualifiedName)
		{
			TypeValue = type;
			NameValue = name;
			QualifiedNameValue = qualifiedName;
			KindValue = kind;
		}
		public TypeReference Type { get { return TypeValue; } set { TypeValue = value; } }
		public string Name { get { return NameValue; } set { NameValue = value; } }
		public string QualifiedName { get { return QualifiedNameValue; } set { QualifiedNameValue = value; } }
		public MemberKind Kind { get { return KindValue; } set { KindValue = value; } }
	}
	/// <summary>
	/// Items is created in the constructor and has no setter, so it is never null; entries are
	/// added to the existing list.
	/// </summary>
	public class ScopeBlock : SourceLocation
	{
		private SourcePosition SpanValue;
		private List<TypeReference> ItemsValue;
		private StatementList OwnerValue;
		public StatementList Owner { get { return OwnerValue; } set { OwnerValue = value; } }
		public SourcePosition Span { get { return SpanValue; } }
		public List<TypeReference> Items { get { return ItemsValue; } }
		public ScopeBlock()
		{
			SpanValue = new SourcePosition();
			ItemsValue = new List<TypeReference>();
		}
	}
}
