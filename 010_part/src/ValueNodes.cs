/*
 * Plain AST node classes, each a property bag over ElementBase or ElementBaseWithMembers that
 * holds an expression, a call, symbols or strings through get/set pairs. There is no logic beyond
 * defaults: AccessLevel kinds start at AccessLevel.Default, and DeclarationNode's constructor
 * allocates its three SourcePosition objects.
 */
using CoreModel;
using Prirara.Compiler;

/// <summary>
/// Holds one ExpressionNode, which stays null until Value is assigned; ValueNode below has the same
/// shape.
/// </summary>
public class ValueHolderNode : ElementBase
{
	private ExpressionNode m_value;
	public ValueHolderNode()
	{
	}
	public ExpressionNode Value { get { return m_value; } set { m_value = value; } }
}

/// <summary>
/// Wraps a MethodCallNode, whereas ProcHolderNode wraps a CallNode; both are null until set.
/// </summary>
public class ProcPtrHolderNode : ElementBase
{
	private MethodCallNode m_procPtr;
	public MethodCallNode ProcPtr { get { return m_procPtr; } set { m_procPtr = value; } }
	public ProcPtrHolderNode()
	{
	}
}

public class ValueNode : ElementBase
{
	private ExpressionNode m_value;
	public ValueNode()
	{
	}
	public ExpressionNode Value { get { return m_value; } set { m_value = value; } }
}

public class ProcHolderNode : ElementBase
{
	private CallNode m_proc;
	public ProcHolderNode()
	{
	}
	public CallNode Proc { get { return m_proc; } set { m_proc = value; } }
}

/// <summary>
/// Carries no state of its own beyond what ElementBase provides.
/// </summary>
public class EmptyNode : ElementBase
{
	public EmptyNode()
	{
	}
}

public class KindedNode : ElementBaseWithMembers
{
	/// <summary>
	/// Kind reads as AccessLevel.Default until a caller assigns another level.
	/// </summary>
	private AccessLevel m_kind = AccessLevel.Default;
	public KindedNode()
	{
	}
	public AccessLevel Kind { get { return m_kind; } set { m_kind = value; } }
}

public class NamedTypedNode : ElementBaseWithMembers
{
	/// <summary>
	/// The symbol and strings stay null, and Flag stays false, until assigned.
	/// </summary>
	private FieldSymbol m_target;
	private bool m_flag;
	private string m_name;
	private string m_label;
	private AccessLevel m_kind = AccessLevel.Default;
	public NamedTypedNode()
	{
	}
	public FieldSymbol Target { get { return m_target; } set { m_target = value; } }
	public AccessLevel Kind { get { return m_kind; } set { m_kind = value; } }
	public bool Flag { get { return m_flag; } set { m_flag = value; } }
	public string Name { get { return m_name; } set { m_name = value; } }
	public string Label { get { return m_label; } set { m_label = value; } }
}

public class DeclarationNode : ElementBaseWithMembers
{
	/// <summary>
	/// The three MethodSymbol slots are independent and each stays null until set.
	/// </summary>
	private MethodSymbol m_first;
	private MethodSymbol m_second;
	private MethodSymbol m_third;
	private string m_name;
	private string m_alias;
	private string m_prefix;
	private string m_suffix;
	private string m_path;
	private string m_text;
	/// <summary>
	/// These three fields are created in the constructor and exposed through getters only, so
	/// callers change them in place and never see them null.
	/// </summary>
	private SourcePosition m_children;
	private SourcePosition m_parameters;
	private SourcePosition m_attributes;
	private AccessLevel m_kind = AccessLevel.Default;
	public DeclarationNode()
	{
		m_children = new SourcePosition();
		m_parameters = new SourcePosition();
		m_attributes = new SourcePosition();
	}
	public MethodSymbol First { get { return m_first; } set { m_first = value; } }
	public MethodSymbol Second { get { return m_second; } set { m_second = value; } }
	public MethodSymbol Third { get { return m_third; } set { m_third = value; } }
	public string Name { get { return m_name; } set { m_name = value; } }
	public string Alias { get { return m_alias; } set { m_alias = value; } }
	public string Prefix { get { return m_prefix; } set { m_prefix = value; } }
	public string Suffix { get { return m_suffix; } set { m_suffix = value; } }
	public string Path { get { return m_path; } set { m_path = value; } }
	public string Text { get { return m_text; } set { m_text = value; } }
	public SourcePosition Children { get { return m_children; } }
	public SourcePosition Parameters { get { return m_parameters; } }
	public SourcePosition Attributes { get { return m_attributes; } }
	public AccessLevel Kind { get { return m_kind; } set { m_kind = value; } }
}
