/*
 * Turns a token stream into syntax tree nodes for declarations: constants, properties with
 * optional index parameters, invariants sections, events, and the begin…end list of locals and
 * statements in a method body. It also defines an exception type and a plain holder of option
 * strings. Each node class takes a TokenList, calls Initialize and then DoParse, which reads the
 * current token and adds child nodes in source order with AddChild or AddAndAdvance. When an
 * expected token is missing, DoParse reports that token kind and stops. Declarations register
 * themselves with RegisterMember only after their closing semicolon is read. In loading mode,
 * Visibility is derived from Public or Assembly modifiers after parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using TokenKind = Tokens.TokenKind;
namespace ParseTree
{
	/// <summary>
	/// Node for a constant written as name, an optional colon and type, "=", an expression and ";".
	/// The display overrides turn the parsed name, type and value into listing text and an image.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public sealed class ConstDeclaration : DisplayNodeBase
	{
		/// <summary>
		/// Stays null when DoParse finds no identifier at the start, because parsing returns at
		/// once.
		/// </summary>
		private QualifiedName m_name;
		/// <summary>
		/// Set only when "=" was found; a missing "=" returns before the expression is read.
		/// </summary>
		private ParseNode m_expr;
		/// <summary>
		/// When true, DoParse registers the constant as a member once its semicolon has been read.
		/// </summary>
		private bool m_isLoading = false;

		// Methods
		protected override string GetDisplayText()
		{
			return m_name.GetString(false);
		}
		protected override Operator GetDisplayImage()
		{
			Operator image = default(Operator);
			// The two combined assembly/protected scopes share the Assembly image; a scope with no
			// case here yields default(Operator).
			switch (Visibility)
			{
			case ScopeKind.Public:
				image = Operator.Value6;
				break;
			case ScopeKind.Private:
				image = Operator.ConstPrivate;
				break;
			case ScopeKind.Protected:
				image = Operator.ConstProtected;
				break;
			case ScopeKind.Assembly:
				image = Operator.ConstAssembly;
				break;
			case ScopeKind.AssemblyOrProtected:
				image = Operator.ConstAssembly;
				break;
			case ScopeKind.AssemblyAndProtected:
				image = Operator.ConstAssembly;
				break;
			}
			return image;
		}
		protected override string GetDisplayDescription()
		{
			string text = m_name.GetString(false);
			// The type is appended only when one was written, so "Max: Integer" becomes "Max"
			// without it.
			if (DataType != null)
				text = text + ": " + DataType.ToString();
			return text;
		}
		protected override string GetDisplayDescriptionEx()
		{
			StringBuilder text = new StringBuilder();
			// For a class constant Max of type Integer with value 10, this builds "class const
			// Max: Integer = 10".
			if (IsClassMember)
				text.Append("class ");
			text.Append("const ");
			text.Append(GetDisplayText());
			if (DataType != null)
			{
				text.Append(": ");
				text.Append(DataType.ToString());
			}
			text.Append(" = ");
			text.Append(m_expr.ToString());
			return text.ToString();
		}

		/// <summary>
		/// Puts the prefix at child index 0 so it comes before any later children, then marks the
		/// node as a class member with the given visibility. This constructor reads no tokens
		/// itself.
		/// </summary>
		public ConstDeclaration(TokenList context, SyntaxNode prefix, ScopeKind visibility)
			: base(context)
		{
			if (prefix != null)
				InsertChild(0, prefix);
			IsClassMember = true;
			Visibility = visibility;
		}

		public ConstDeclaration(TokenList context, [DefaultParameterValue(false)] bool loading)
		{
			// m_isLoading is set after Initialize and before DoParse, because DoParse reads it to
			// decide on registration.
			Initialize(context, false);
			m_isLoading = loading;
			DoParse();
			// Public is checked before Assembly, so a constant carrying both modifiers ends up
			// Public. With neither modifier, Visibility is left as it was.
			if (loading)
				if (HasModifier(TokenKind.Public))
					Visibility = ScopeKind.Public;
				else
					if (HasModifier(TokenKind.Assembly))
						Visibility = ScopeKind.Assembly;
		}

		protected override void DoParse()
		{
			// Each required part is checked in turn. The first one missing is reported and ends
			// the parse, so later fields such as m_expr stay null.
			if (Context.CurrentTokenKind() == TokenKind.Identifier)
			{
				m_name = new QualifiedName(Context, QualifiedNameMode.Default);
				AddAndAdvance(m_name);
			}
			else
			{
				ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
				return;
			}
			// The colon and type are optional. DataType stays unset when the next token is not a
			// colon.
			if (Context.CurrentTokenKind() == TokenKind.Colon)
			{
				AddAndAdvance(new ColonNode(Context, Context.CurrentToken));
				DataType = new IReturnReference(Context);
				AddChild(DataType);
			}
			if (Context.CurrentTokenKind() == TokenKind.Equal)
				AddAndAdvance(new OperatorNode(Context, Context.CurrentToken));
			else
			{
				ReportExpected(TokenKind.Equal, MessageSeverity.Value1);
				return;
			}
			m_expr = ParseNode.ParseExpression(Context);
			AddChild(m_expr);
			if (Context.CurrentTokenKind() == TokenKind.Semicolon)
			{
				Terminator = new SemicolonNode(Context, Context.CurrentToken);
				AddAndAdvance(Terminator);
			}
			else
			{
				ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
				return;
			}
			// Registration is reached only in loading mode and only after the whole declaration,
			// semicolon included, was read.
			if (m_isLoading)
				RegisterMember(m_isLoading, MemberKind.Constant);
		}

		// Properties
		public QualifiedName Name { get { return m_name; } }
		protected override SyntaxNode GetNameNode() { return m_name; }

		public ParseNode Value { get { return m_expr; } }

		/// <summary>The type after the colon; null when the constant's type is not written.</summary>
		public IReturnReference Type { get { return DataType as IReturnReference; } }

		public override MessageCode NodeType { get { return MessageCode.Value118; } }
	}

	/// <summary>
	/// Node for a property: a keyword, a name, an optional bracketed list of parameters separated
	/// by semicolons, a colon and type, optional read and write clauses each with an optional
	/// visibility, an optional default after an assign token, and ";". Through its interfaces, the
	/// same node answers accessor and code-completion queries.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public sealed class IndexerDeclaration : DisplayNodeBase, IAccessorInfo, CodeCompletion.PropertyDeclaration
	{
		/// <summary>
		/// Filled by the first call to GetParametersText and returned unchanged afterwards.
		/// </summary>
		private string m_parametersText;
		private ParseNode m_readExpr;
		private ParseNode m_writeExpr;
		private QualifiedName m_name;
		private ParseNode m_defaultValue;
		private bool m_hasRead;
		private bool m_hasWrite;
		private VisibilityNode m_writeVisibility;
		private VisibilityNode m_readVisibility;
		private bool m_isIndexed;
		private List<Parameter> m_parameters;
		/// <summary>
		/// Tokens that begin another member or end one. They mark where a read or write clause has
		/// no expression, and ExpectAndRecover skips to them.
		/// </summary>
		private TokenKind[] m_recoveryTokens;
		/// <summary>
		/// Passed to RegisterMember once the declaration is complete.
		/// </summary>
		private bool m_isLoading;

		// Methods
		protected override string GetDisplayText()
		{
			return m_name.LastIdentifier;
		}
		protected override Operator GetDisplayImage()
		{
			Operator image = default(Operator);
			switch (Visibility)
			{
			case ScopeKind.Public:
				image = Operator.Property;
				break;
			case ScopeKind.Private:
				image = Operator.PropertyPrivate;
				break;
			case ScopeKind.Protected:
				image = Operator.PropertyProtected;
				break;
			case ScopeKind.Assembly:
				image = Operator.PropertyAssembly;
				break;
			case ScopeKind.AssemblyOrProtected:
				image = Operator.PropertyAssembly;
				break;
			case ScopeKind.AssemblyAndProtected:
				image = Operator.PropertyAssembly;
				break;
			}
			return image;
		}
		protected override string GetDisplayDescription()
		{
			// The name may be null if parsing stopped early; string.Format prints a null argument
			// as empty text.
			string name = m_name != null ? m_name.GetString(false) : null;
			if (m_isIndexed)
			{
				// With parameters whose NameString values are i and j and type Integer, the result
				// is "Items[i, j] : Integer".
				StringBuilder parameters = new StringBuilder();
				for (int index = 0; index < m_parameters.Count; index++)
				{
					if (index > 0)
						parameters.Append(", ");
					parameters.Append(GetParameter(index).NameString());
				}
				return string.Format(CultureInfo.InvariantCulture, "{0}[{1}] : {2}", new object[]{name, parameters.ToString(), DataType});
			}
			else
			{
				return string.Format(CultureInfo.InvariantCulture, "{0} : {1}", new object[]{name, DataType});
			}
		}
		protected override string GetDisplayDescriptionEx()
		{
			string text = GetDisplayDescription();
			if (IsClassMember)
				text = "class " + text;
			return text;
		}
		/// <summary>
		/// Visibility is assigned before DoParse, whereas the loading constructor derives it from
		/// modifiers after parsing.
		/// </summary>
		public IndexerDeclaration(TokenList context, TokenList modifiers, SyntaxNode prefix, ScopeKind visibility)
		{
			m_parametersText = null;
			m_isIndexed = false;
			m_parameters = new List<Parameter>();
			m_isLoading = false;
			Initialize(context, false);
			// Modifiers are copied in and the prefix is added before parsing, so the prefix child
			// precedes the keyword node.
			Modifiers.AddRange(modifiers);
			if (prefix != null)
			{
				AddChild(prefix);
				IsClassMember = true;
			}
			Visibility = visibility;
			DoParse();
		}

		public IndexerDeclaration(TokenList context, TokenList modifiers, SyntaxNode prefix, [DefaultParameterValue(false)] bool loading)
		{
			m_parametersText = null;
			m_isIndexed = false;
			m_parameters = new List<Parameter>();
			m_isLoading = false;
			Initialize(context, false);
			// Assigned before DoParse, which passes it to RegisterMember.
			m_isLoading = loading;
			Modifiers.AddRange(modifiers);
			if (prefix != null)
			{
				AddChild(prefix);
				IsClassMember = true;
			}
			DoParse();
			if (loading)
				if (HasModifier(TokenKind.Public))
					Visibility = ScopeKind.Public;
				else
					if (HasModifier(TokenKind.Assembly))
						Visibility = ScopeKind.Assembly;
		}

		protected override void DoParse()
		{
			// Built at the start of each parse, so ExpectAndRecover has its stop set only once
			// DoParse has begun.
			m_recoveryTokens = new TokenKind[]{TokenKind.Method, TokenKind.Var, TokenKind.Property, TokenKind.Function, TokenKind.Event, TokenKind.End, TokenKind.Semicolon, TokenKind.Public, TokenKind.Private, TokenKind.Protected, TokenKind.Assembly, TokenKind.Class, TokenKind.Const, TokenKind.Constructor, TokenKind.Procedure, TokenKind.Finalizer, TokenKind.Operator};
			// The keyword token is kept so its end line can be compared with the next token's
			// start line.
			BranoMex.Prirara.TokenWrapper.TokenItem keyword = Context.CurrentToken;
			AddChild(new KeywordNode(Context, keyword));
			Context.NextToken(this);
			// When the next token starts on a later line than the keyword, the name node is built
			// from it whatever its kind, and added with AddChild rather than AddAndAdvance.
			if (Context.CurrentToken != null && keyword != null && Context.CurrentToken.StartLine > keyword.EndLine)
			{
				m_name = new QualifiedName(Context, QualifiedNameMode.Default);
				AddChild(m_name);
			}
			else if (Context.CurrentTokenKind() == TokenKind.Identifier)
				m_name = AddAndAdvance(new QualifiedName(Context, QualifiedNameMode.Default)) as QualifiedName;
			else
			{
				ExpectAndRecover(TokenKind.Identifier);
				return;
			}
			VisibilityNode visibility = null;
			// Each pass reads one Parameter and then needs "]" to finish or ";" to go on. For
			// example, "[i: Integer; j: Integer]" yields two parameters, and the two brackets are
			// linked to each other through Matches.
			if (Context.CurrentTokenKind() == TokenKind.OpenBracket)
			{
				BracketNode open = new BracketNode(Context, Context.CurrentToken);
				AddAndAdvance(open);
				while (true)
				{
					Parameter parameter = new Parameter(Context);
					m_parameters.Add(parameter);
					AddChild(parameter);
					if (Context.CurrentTokenKind() == TokenKind.CloseBracket)
					{
						BracketNode close = new BracketNode(Context, Context.CurrentToken);
						AddAndAdvance(close);
						close.Matches.Add(open);
						open.Matches.Add(close);
						break;
					}
					if (Context.CurrentTokenKind() == TokenKind.Semicolon)
						AddAndAdvance(new SemicolonNode(Context, Context.CurrentToken));
					else
					{
						// Returning here leaves m_isIndexed false, even though m_parameters may
						// already hold the parameters read so far.
						ExpectAndRecover(TokenKind.Semicolon);
						return;
					}
				}
				m_isIndexed = true;
			}
			if (Context.CurrentTokenKind() == TokenKind.Colon)
				AddAndAdvance(new ColonNode(Context, Context.CurrentToken));
			else
			{
				ExpectAndRecover(TokenKind.Colon);
				return;
			}
			DataType = new IReturnReference(Context);
			AddChild(DataType);
			TokenKind kind = Context.CurrentTokenKind();
			// The range test relies on the token kinds Private through Protected being ordered
			// together; Assembly is tested on its own. A visibility found here is held until a
			// read or write clause claims it.
			if (kind >= TokenKind.Private && kind <= TokenKind.Protected || kind == TokenKind.Assembly)
				visibility = AddAndAdvance(new VisibilityNode(Context)) as VisibilityNode;
			if (Context.CurrentTokenKind() == TokenKind.Read)
			{
				AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
				m_hasRead = true;
				kind = Context.CurrentTokenKind();
				// The read expression is skipped before write, ";" or any recovery token. So
				// "read;" leaves m_hasRead true and m_readExpr null.
				if (kind != TokenKind.Write && kind != TokenKind.Semicolon && Array.IndexOf<TokenKind>(m_recoveryTokens, kind) == -1)
				{
					m_readExpr = ParseNode.ParseExpression(Context);
					AddChild(m_readExpr);
				}
				// Read claims the pending visibility and clears it, so the next check can take a
				// separate one for write.
				if (visibility != null)
				{
					m_readVisibility = visibility;
					visibility = null;
				}
			}
			// A visibility not claimed by read stays pending, so "private write" works with no
			// read clause. A new visibility token here replaces the pending one.
			kind = Context.CurrentTokenKind();
			if (kind >= TokenKind.Private && kind <= TokenKind.Protected || kind == TokenKind.Assembly)
				visibility = AddAndAdvance(new VisibilityNode(Context)) as VisibilityNode;
			if (Context.CurrentTokenKind() == TokenKind.Write)
			{
				AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
				m_hasWrite = true;
				kind = Context.CurrentTokenKind();
				if (kind != TokenKind.Semicolon && Array.IndexOf<TokenKind>(m_recoveryTokens, kind) == -1)
				{
					m_writeExpr = ParseNode.ParseExpression(Context);
					AddChild(m_writeExpr);
				}
				// Assigned even when no visibility was written, in which case it is null.
				m_writeVisibility = visibility;
			}
			// The default value is an optional expression after an assign token.
			if (Context.CurrentTokenKind() == TokenKind.Assign)
			{
				AddAndAdvance(new OperatorNode(Context, Context.CurrentToken));
				m_defaultValue = ParseNode.ParseExpression(Context);
				AddChild(m_defaultValue);
			}
			if (Context.CurrentTokenKind() == TokenKind.Semicolon)
			{
				Terminator = new SemicolonNode(Context, Context.CurrentToken);
				AddAndAdvance(Terminator);
			}
			else
			{
				ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
				return;
			}
			// Reached only after the semicolon. Unlike ConstDeclaration, the property registers in
			// both modes, passing the loading flag along.
			RegisterMember(m_isLoading, MemberKind.Indexer);
		}

		/// <summary>
		/// An index outside 0 to ParameterCount − 1 makes the List indexer throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public Parameter GetParameter(int index)
		{
			return m_parameters[index];
		}

		/// <summary>
		/// Joins each parameter's resolved key with no separator. Because the result is cached,
		/// later calls return the first result whatever provider they pass.
		/// </summary>
		public string GetParametersText(CodeCompletion.CodeCompletionProvider provider)
		{
			if (m_parametersText == null)
			{
				StringBuilder text = new StringBuilder();
				if (m_parameters != null)
				{
					foreach (Parameter parameter in m_parameters)
						text.Append(parameter.GetResolvedKey(provider));
				}
				m_parametersText = text.ToString();
			}
			return m_parametersText;
		}

		/// <summary>
		/// Recovery skips to the next recovery token first and then reports on this declaration
		/// (it is not in the tree yet while it parses; Add carries the message up to the unit).
		/// </summary>
		public void ExpectAndRecover(TokenKind kind)
		{
			ParseUntil(m_recoveryTokens, false);
			ReportExpected(kind, MessageSeverity.None);
		}

		// Properties
		public override bool IsKeywordContainer { get { return true; } }

		public QualifiedName Name { get { return m_name; } }
		protected override SyntaxNode GetNameNode() { return m_name; }

		public ParseNode ReadExpression { get { return m_readExpr; } }

		public ParseNode WriteExpression { get { return m_writeExpr; } }

		public ParseNode DefaultValue { get { return m_defaultValue; } }

		public bool IsEmpty { get { return m_hasRead; } }

		public bool HasWrite { get { return m_hasWrite; } }

		public VisibilityNode WriteVisibility { get { return m_writeVisibility; } }

		public VisibilityNode ReadVisibility { get { return m_readVisibility; } }

		public bool IsIndexed { get { return m_isIndexed; } }

		public int ParameterCount { get { return m_parameters.Count; } }

		/// <summary>Whether the declaration has an index parameter list in brackets.</summary>
		public bool HasParameters { get { return m_isIndexed; } }

		/// <summary>The property's name as written (what its accessors are named after).</summary>
		public QualifiedName Code { get { return m_name; } }

		/// <summary>The property's name as written (Code).</summary>
		public QualifiedName Identifier { get { return m_name; } }

		/// <summary>The type after the colon.</summary>
		public IReturnReference ReturnType { get { return DataType as IReturnReference; } }

		/// <summary>The type after the colon (as ReturnType).</summary>
		public IReturnReference Type { get { return ReturnType; } }

		/// <summary>The visibility written before "read"; null when none.</summary>
		public VisibilityNode Getter { get { return m_readVisibility; } }

		/// <summary>The visibility written before "write"; null when none.</summary>
		public VisibilityNode Setter { get { return m_writeVisibility; } }

		/// <summary>The declaration's own visibility (the section it is declared in).</summary>
		public ScopeKind Scope { get { return Visibility; } }

		public override MessageCode NodeType { get { return MessageCode.Value165; } }
	}

	/// <summary>
	/// Node for an invariants section: the keyword, then entries of an expression, an optional
	/// colon with a second expression, and ";". The section ends before a visibility, property,
	/// invariants or end token.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public sealed class InvariantsSection : SyntaxNode
	{
		public InvariantsSection(TokenList context, SyntaxNode prefix, SyntaxNode owner)
		{
			Initialize(context, false);
			if (prefix != null)
				AddChild(prefix);
			DoParse();
		}

		protected override void DoParse()
		{
			// The keyword is added before advancing, so it is the first child after any prefix.
			AddChild(new KeywordNode(Context, Context.CurrentToken));
			Context.NextToken(this);
			while (true)
			{
				TokenKind kind = Context.CurrentTokenKind();
				if (kind == TokenKind.Private || kind == TokenKind.Public || kind == TokenKind.Protected || kind == TokenKind.Property || kind == TokenKind.Invariants || kind == TokenKind.Assembly || kind == TokenKind.End)
					break;
				// InInvariants is on only while the first expression of an entry parses; the
				// expression after the colon is parsed with it cleared.
				Context.Flags = Context.Flags | ParserState.InInvariants;
				AddAndAdvance(ParseNode.ParseExpression(Context));
				Context.Flags = Context.Flags & ~ParserState.InInvariants;
				if (Context.CurrentTokenKind() == TokenKind.Colon)
				{
					AddAndAdvance(new OperatorNode(Context, Context.CurrentToken));
					AddAndAdvance(ParseNode.ParseExpression(Context));
				}
				if (Context.CurrentTokenKind() == TokenKind.Semicolon)
					AddAndAdvance(new SemicolonNode(Context, Context.CurrentToken));
				else
				{
					// A missing semicolon is reported and ends the section instead of skipping to
					// the next entry.
					ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
					break;
				}
			}
		}

		// Properties
		public override bool IsKeywordContainer { get { return true; } }

		public override MessageCode NodeType { get { return MessageCode.InvariantsSection; } }
	}

	/// <summary>
	/// Node for an event: name, colon and type. It is followed either by "delegate" and a name, or
	/// by optional "add" and "remove" clauses with names. After that come an optional visibility
	/// with a "raise" clause, and ";".
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public sealed class EventDeclaration : DisplayNodeBase, IEventDeclaration
	{
		private QualifiedName m_name;
		/// <summary>
		/// Set only when a visibility token precedes the raise clause.
		/// </summary>
		private VisibilityNode m_raiseVisibility;
		private bool m_isLoading;

		// Methods
		protected override string GetDisplayText()
		{
			return m_name.LastIdentifier;
		}
		protected override Operator GetDisplayImage()
		{
			Operator image = default(Operator);
			switch (Visibility)
			{
			case ScopeKind.Public:
				image = Operator.Value30;
				break;
			case ScopeKind.Private:
				image = Operator.EventPrivate;
				break;
			case ScopeKind.Protected:
				image = Operator.EventProtected;
				break;
			case ScopeKind.Assembly:
				image = Operator.EventAssembly;
				break;
			case ScopeKind.AssemblyOrProtected:
				image = Operator.EventAssembly;
				break;
			case ScopeKind.AssemblyAndProtected:
				image = Operator.EventAssembly;
				break;
			}
			return image;
		}
		protected override string GetDisplayDescription()
		{
			// For an event Changed of type Notify, this gives "Changed : Notify".
			return string.Format(CultureInfo.InvariantCulture, "{0} : {1}", new object[]{m_name.LastIdentifier, DataType.ToString()});
		}
		protected override string GetDisplayDescriptionEx()
		{
			if (IsClassMember)
			{
				return string.Format(CultureInfo.InvariantCulture, "class {0} : {1}", new object[]{m_name.LastIdentifier, DataType.ToString()});
			}
			else
			{
				return string.Format(CultureInfo.InvariantCulture, "{0} : {1}", new object[]{m_name.LastIdentifier, DataType.ToString()});
			}
		}
		/// <summary>
		/// Builds a documentation id of the form "E:Type.Name". When FindName returns null, the
		/// type part is empty, giving "E:.Changed".
		/// </summary>
		protected override string[] GetXmlDocNames()
		{
			string typeName = "";
			if (FindName() != null)
				typeName = FindName().FullName;
			return new string[]{string.Format(CultureInfo.InvariantCulture, "E:{0}.{1}", new object[]{typeName, Name})};
		}
		public EventDeclaration(TokenList context, TokenList modifiers, SyntaxNode prefix, ScopeKind visibility)
		{
			m_isLoading = false;
			Initialize(context, false);
			Modifiers.AddRange(modifiers);
			if (prefix != null)
			{
				AddChild(prefix);
				IsClassMember = true;
			}
			Visibility = visibility;
			DoParse();
		}

		public EventDeclaration(TokenList context, TokenList modifiers, SyntaxNode prefix, [DefaultParameterValue(false)] bool loading)
		{
			m_isLoading = false;
			Initialize(context, false);
			// Assigned between Initialize and DoParse so the parse registers in the right mode.
			m_isLoading = loading;
			Modifiers.AddRange(modifiers);
			if (prefix != null)
			{
				AddChild(prefix);
				IsClassMember = true;
			}
			DoParse();
			if (loading)
				if (HasModifier(TokenKind.Public))
					Visibility = ScopeKind.Public;
				else
					if (HasModifier(TokenKind.Assembly))
						Visibility = ScopeKind.Assembly;
		}

		protected override void DoParse()
		{
			AddChild(new KeywordNode(Context, Context.CurrentToken));
			Context.NextToken(this);
			if (Context.CurrentTokenKind() == TokenKind.Identifier)
			{
				m_name = new QualifiedName(Context, QualifiedNameMode.Default);
				AddAndAdvance(m_name);
			}
			else
			{
				ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
				return;
			}
			if (Context.CurrentTokenKind() == TokenKind.Colon)
				AddAndAdvance(new ColonNode(Context, Context.CurrentToken));
			else
			{
				ReportExpected(TokenKind.Colon, MessageSeverity.Value1);
				return;
			}
			// Unlike ConstDeclaration and IndexerDeclaration, the event type must start with an
			// identifier token. It is added with AddAndAdvance.
			if (Context.CurrentTokenKind() == TokenKind.Identifier)
			{
				DataType = new IReturnReference(Context);
				AddAndAdvance(DataType);
			}
			else
			{
				ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
				return;
			}
			// A delegate clause replaces the add and remove clauses; the two forms are not read
			// together.
			if (Context.CurrentTokenKind() == TokenKind.Delegate)
			{
				AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
				if (Context.CurrentTokenKind() == TokenKind.Identifier)
					AddAndAdvance(new QualifiedName(Context, QualifiedNameMode.Default));
				else
				{
					ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
					return;
				}
			}
			else
			{
				if (Context.CurrentTokenKind() == TokenKind.Add)
				{
					AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
					if (Context.CurrentTokenKind() == TokenKind.Identifier)
						AddAndAdvance(new QualifiedName(Context, QualifiedNameMode.Default));
					else
					{
						ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
						return;
					}
				}
				if (Context.CurrentTokenKind() == TokenKind.Remove)
				{
					AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
					if (Context.CurrentTokenKind() == TokenKind.Identifier)
						AddAndAdvance(new QualifiedName(Context, QualifiedNameMode.Default));
					else
					{
						ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
						return;
					}
				}
			}
			TokenKind kind = Context.CurrentTokenKind();
			// A visibility with no "raise" after it is reported, but parsing goes on, and the
			// raise name stays optional.
			if (kind >= TokenKind.Private && kind <= TokenKind.Protected || kind == TokenKind.Assembly)
			{
				m_raiseVisibility = AddAndAdvance(new VisibilityNode(Context)) as VisibilityNode;
				if (Context.CurrentTokenKind() != TokenKind.Raise)
					ReportExpected(TokenKind.Raise, MessageSeverity.Value1);
			}
			if (Context.CurrentTokenKind() == TokenKind.Raise)
			{
				AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
				if (Context.CurrentTokenKind() == TokenKind.Identifier)
					AddAndAdvance(new QualifiedName(Context, QualifiedNameMode.Default));
			}
			if (Context.CurrentTokenKind() == TokenKind.Semicolon)
			{
				Terminator = new SemicolonNode(Context, Context.CurrentToken);
				AddAndAdvance(Terminator);
			}
			else
			{
				ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
				return;
			}
			// Registration happens only after a complete declaration through its semicolon.
			RegisterMember(m_isLoading, MemberKind.Value2);
		}

		// Properties
		public override bool IsKeywordContainer { get { return true; } }

		public QualifiedName Name { get { return m_name; } }
		protected override SyntaxNode GetNameNode() { return m_name; }
		/// <summary>The event's name node (Name): where its accessors take their names from.</summary>
		public QualifiedName Start { get { return m_name; } }

		public VisibilityNode RaiseVisibility { get { return m_raiseVisibility; } }

		public override MessageCode NodeType { get { return MessageCode.EventDeclaration; } }
	}

	/// <summary>
	/// Exception carrying a parse error message to its base type.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class ParseException : CGOSException
	{
		public ParseException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Node for a method body's declaration list: the opening keyword, then local var statements
	/// and statements, closed by end or by an ensure block followed by end. The list also tracks
	/// its first and last members and its closing semicolon.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public sealed class DeclarationList : SyntaxNode
	{
		/// <summary>
		/// The last var statement or statement read; ensure blocks and end keywords never set it.
		/// </summary>
		private SyntaxNode m_lastMember;
		/// <summary>
		/// Receives the parsed ensure block through its EnsureSection property.
		/// </summary>
		private IMethodBody m_owner;
		private SyntaxNode m_endSemicolon;
		/// <summary>
		/// The first child read after the opening keyword, of any kind, including an ensure block
		/// or the end keyword.
		/// </summary>
		private SyntaxNode m_firstMember;

		public DeclarationList(TokenList context, IMethodBody owner)
		{
			Initialize(context, false);
			m_owner = owner;
			DoParse();
		}

		protected override void DoParse()
		{
			bool finished;
			TokenKind missing = TokenKind.None;
			SyntaxNode member;
			KeywordNode begin = new KeywordNode(Context, Context.CurrentToken);
			AddChild(begin);
			Context.NextToken(this);
			finished = false;
			// If the tokens run out first, the loop stops with missing still None, so nothing is
			// reported.
			while (!finished && !Context.AtEnd)
			{
				KeywordNode end;
				switch (Context.CurrentTokenKind())
				{
				case TokenKind.Ensure:
					// The ensure block is stored on the owner. Only an end keyword directly after
					// it closes the list, and begin and end are then linked both ways.
					m_owner.EnsureSection = new EnsureBlock(Context);
					if (m_firstMember == null)
						m_firstMember = m_owner.EnsureSection;
					AddChild(m_owner.EnsureSection);
					if (Context.CurrentTokenKind() == TokenKind.End)
					{
						end = new KeywordNode(Context, Context.CurrentToken);
						AddAndAdvance(end);
						end.MatchingKeywords.Add(begin);
						begin.MatchingKeywords.Add(end);
						if (Context.CurrentTokenKind() == TokenKind.Semicolon)
						{
							m_endSemicolon = new SemicolonNode(Context, Context.CurrentToken);
							AddAndAdvance(m_endSemicolon);
						}
						else
							missing = TokenKind.Semicolon;
					}
					else
						missing = TokenKind.End;
					// The list is finished even when end or its semicolon is missing; the gap is
					// reported below.
					finished = true;
					break;
				case TokenKind.End:
					end = new KeywordNode(Context, Context.CurrentToken);
					if (m_firstMember == null)
						m_firstMember = end;
					AddChild(end);
					end.MatchingKeywords.Add(begin);
					begin.MatchingKeywords.Add(end);
					Context.NextToken(this);
					if (Context.CurrentTokenKind() == TokenKind.Semicolon)
					{
						m_endSemicolon = new SemicolonNode(Context, Context.CurrentToken);
						AddAndAdvance(m_endSemicolon);
					}
					else
						missing = TokenKind.Semicolon;
					finished = true;
					break;
				case TokenKind.Var:
					member = new LocalVarStatement(Context);
					if (m_firstMember == null)
						m_firstMember = member;
					m_lastMember = member;
					// Var statements are added with AddAndAdvance. Other statements are added with
					// AddChild and moved past by the checks below.
					AddAndAdvance(member);
					break;
				case TokenKind.Implementation:
					// Reaching an implementation token means the list was never closed, so End is
					// reported as missing.
					missing = TokenKind.End;
					finished = true;
					break;
				default:
					int start = Context.Position;
					member = new Statement(Context);
					if (m_firstMember == null)
						m_firstMember = member;
					m_lastMember = member;
					AddChild(member);
					// A statement that starts with a token it does not know reads nothing (it only
					// marks itself as an error); that token is passed over here, or the loop would
					// make the same statement again for ever.
					if (Context.Position == start)
						SkipToken(true);
					// Each statement is followed by skipping a separator before the next token is
					// examined.
					SkipSeparator();
					break;
				}
			}
			if (missing != TokenKind.None)
			{
				// Skips to the next token that begins a member and reports the missing kind. For
				// example, "begin x := 1; implementation" reports a missing End.
				ParseUntil(new TokenKind[]{TokenKind.Method, TokenKind.Type, TokenKind.Var, TokenKind.Property, TokenKind.Class, TokenKind.Const, TokenKind.Constructor, TokenKind.Procedure, TokenKind.Finalizer, TokenKind.Operator}, false);
				ReportExpected(missing, MessageSeverity.None);
			}
		}

		// Properties
		public override bool IsKeywordContainer { get { return true; } }

		public SyntaxNode EndSemicolon { get { return m_endSemicolon; } }

		public SyntaxNode FirstMember { get { return m_firstMember; } }

		public SyntaxNode LastMember { get { return m_lastMember; } }

		public override MessageCode NodeType { get { return MessageCode.Value151; } }
	}
}
namespace Configuration
{
	/// <summary>
	/// Plain holder of settings and text for an entry to insert. Every string field except Label
	/// starts empty, and DefaultVisibility starts as Public.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class ParseOptions
	{
		/// <summary>
		/// Verbosity starts at its default value and Label starts null, since neither has an
		/// initializer.
		/// </summary>
		public Verbosity Verbosity;
		public string Label;
		public ParseTree.ScopeKind DefaultVisibility = ParseTree.ScopeKind.Public;
		public string Title = "";
		public string Category = "";
		public string Description = "";
		public string Comment = "";
		/// <summary>The declaration to insert in the type (MemberInfo's DeclText).</summary>
		public string Declaration = "";
		/// <summary>The implementation to insert, a header with an empty body (MemberInfo's VirtualName).</summary>
		public string Implementation = "";
		/// <summary>The signature key the entry matches by, "@type:" per parameter (MemberInfo's LocalNames).</summary>
		public string Signature = "";
		/// <summary>The result type's name (MemberInfo's EntryID).</summary>
		public string ResultType = "";

		/// <summary>
		/// The constructor adds nothing, so each field keeps its initializer or default value.
		/// </summary>
		public ParseOptions()
		{
		}
	}
}
