/*
 * Parses a routine header into child nodes and records its kind, name, parameter list, return
 * type, terminator, constraints and forward directive. Parsing starts with the routine keyword,
 * which sets the kind. Constructor and finalizer headers may stop right after the keyword at a
 * semicolon, and the other kinds require a name. The Matches overloads compare headers by kind,
 * parameters, return type and class membership, and IsEqual calls them after comparing names.
 * GetHeaderFormat and GetHeaderText rebuild the header with a "{0}" placeholder where the name
 * would go. isClassMember is never set by parsing, only through IsClassMember.
 */
using System;
using System.Text;
using BranoMex.Prirara.Compiler;
using BranoMex.Prirara.Compiler.Properties;
using BranoMex.Prirara.CodeModel;
namespace ParseTree
{
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
	public sealed class MethodHeaderNode : SyntaxNode
	{
		private SemicolonNode terminator;
		
		private ForwardNode forward;
		
		private ConstraintClause whereClause;
		
		private TypeNameNode name;
		
		private ParameterList parameters;
		
		private IReturnReference returnType;
		
		private MethodKind kind;
		
		private bool isClassMember;
		/// <summary>
		/// The keyword becomes the first child, and the switch reads its token kind back from that
		/// child.
		/// </summary>
		protected override void DoParse()
		{
			bool hasName = false;
			this.AddChild(new KeywordNode(Reader, Reader.Current));
			Reader.Advance(this);
			// A keyword kind with no case here leaves kind at its default value.
			switch (this.GetFirstChild().Token.Kind)
			{
				case Tokens.TokenKind.Constructor:
					kind = MethodKind.Value1;
					break;
				
				case Tokens.TokenKind.Finalizer:
					kind = MethodKind.Value2;
					break;
				
				case Tokens.TokenKind.Method:
					kind = MethodKind.Value3;
					break;
				
				case Tokens.TokenKind.Procedure:
					kind = MethodKind.Procedure;
					break;
				
				case Tokens.TokenKind.Function:
					kind = MethodKind.Function;
					break;
				
				case Tokens.TokenKind.Operator:
					kind = MethodKind.Value6;
					break;
			}
			// In this branch the name is optional, and a return type is read only after a name.
			if ((this.GetFirstChild().Token.Kind == Tokens.TokenKind.Constructor || this.GetFirstChild().Token.Kind == Tokens.TokenKind.Finalizer))
			{
				// For a bare "constructor;" the semicolon is added as a child, but terminator
				// stays null, as it does everywhere in this branch.
				if (Reader.PeekKind() == Tokens.TokenKind.Semicolon)
				{
					this.AddAndAdvance(new SemicolonNode(Reader, Reader.Current));
					return;
				}
				// A keyword token may serve as the name. That path attaches the name with
				// AddChild, and the identifier path uses AddAndAdvance.
				if (Reader.Current.IsKeyword)
				{
					name = new TypeNameNode(Reader);
					this.AddChild(name);
					hasName = true;
				}
				else if (Reader.PeekKind() == Tokens.TokenKind.Identifier || Reader.PeekKind() == Tokens.TokenKind.Identifier)
				{
					name = new TypeNameNode(Reader);
					this.AddAndAdvance(name);
					hasName = true;
				}
				if (Reader.PeekKind() == Tokens.TokenKind.OpenParen)
				{
					parameters = new ParameterList(Reader);
					this.AddChild(parameters);
				}
				// Without a name, a colon is not consumed here, so the semicolon check below
				// reports an error for it.
				if (hasName && Reader.PeekKind() == Tokens.TokenKind.Colon)
				{
					this.AddAndAdvance(new ColonNode(Reader, Reader.Current));
					// Attribute sections written after the colon are handed to the return-type
					// node.
					AttributeSectionCollection tokens = this.ParseAttributes();
					returnType = new IReturnReference(Reader, tokens);
					this.AddChild(returnType);
				}
				if (Reader.PeekKind() == Tokens.TokenKind.Semicolon)
					this.AddAndAdvance(new SemicolonNode(Reader, Reader.Current));
				else
				{
					// A missing semicolon reports an error and ends parsing. The children read so
					// far stay attached.
					this.ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1);
					return;
				}
			}
			else
			{
				if (Reader.Current.IsKeyword)
				{
					name = new TypeNameNode(Reader);
					this.AddChild(name);
				}
				else if (Reader.PeekKind() == Tokens.TokenKind.Identifier || Reader.PeekKind() == Tokens.TokenKind.Identifier)
				{
					name = new TypeNameNode(Reader);
					this.AddAndAdvance(name);
				}
				else
				{
					// These kinds need a name, so without one no parameters or return type are
					// parsed.
					this.ReportExpected(Tokens.TokenKind.Identifier, MessageSeverity.Value1);
					return;
				}
				if (Reader.PeekKind() == Tokens.TokenKind.OpenParen)
				{
					parameters = new ParameterList(Reader);
					this.AddChild(parameters);
				}
				if (Reader.PeekKind() == Tokens.TokenKind.Colon)
				{
					this.AddAndAdvance(new ColonNode(Reader, Reader.Current));
					this.ParseAttributes();
					returnType = new IReturnReference(Reader);
					this.AddChild(returnType);
				}
				if (Reader.PeekKind() == Tokens.TokenKind.Semicolon)
				{
					// Only this branch stores the semicolon in terminator.
					terminator = new SemicolonNode(Reader, Reader.Current);
					this.AddAndAdvance(terminator);
				}
				else
				{
					this.ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1);
					return;
				}
				// A generic method's constraints follow the terminator ("where T is ...;").
				if (Reader.PeekKind() == Tokens.TokenKind.Where)
				{
					whereClause = new ConstraintClause(Reader);
					this.AddChild(whereClause);
				}
				// A forward directive is looked for after any where clause.
				if (Reader.PeekKind() == Tokens.TokenKind.Forward)
				{
					forward = new ForwardNode(Reader);
					this.AddChild(forward);
				}
			}
		}
		
		/// <summary>
		/// Objects that are not headers are left to the base comparison. Two names compare through
		/// TypeNameNode.IsEqual. If either name is null, ReferenceEquals passes only when both are
		/// null. Matches then runs with simple-name comparison allowed.
		/// </summary>
		public override bool IsEqual(SyntaxNode other, CodeCompletion.CodeCompletionProvider provider)
		{
			if (other == null)
				return false;
			bool result;
			if (!(other is MethodHeaderNode))
				result = base.IsEqual(other, provider);
			else
			{
				MethodHeaderNode header = (MethodHeaderNode)other;
				result = true;
				if (header.Name != null && name != null)
				{
					if (!name.IsEqual(header.Name, provider))
						return false;
				}
				else if (!object.ReferenceEquals(header.Name, name))
					return false;
				if (!this.Matches(header, provider))
					return false;
			}
			return result;
		}
		
		public bool Matches(MethodHeaderNode other, CodeCompletion.CodeCompletionProvider provider)
		{
			return this.Matches(other, provider, true);
		}
		
		/// <summary>
		/// Both kinds and both return types are compared. Parameter lists are compared through
		/// other.GenericParams, which returns the same list as Parameters. The headers must also
		/// agree on IsClassMember.
		/// </summary>
		public bool Matches(MethodHeaderNode other, CodeCompletion.CodeCompletionProvider provider, bool compareSimpleNames)
		{
			bool kindMatches, parametersMatch, returnTypeMatches;
			bool result = false;
			kindMatches = false;
			// Kinds match when equal, or when one side is Value3 (written as "method" by
			// GetHeaderFormat) and the other is Procedure and the Value3 side has no return type,
			// or Function and it has one. For example, a Function header matches a Value3 header
			// that has a return type.
			if (other.Kind == kind)
				kindMatches = true;
			else if (other.Kind == MethodKind.Value3)
			{
				if ((Kind == MethodKind.Procedure && other.ReturnType == null) || (Kind == MethodKind.Function && other.ReturnType != null))
					kindMatches = true;
			}
			else if (other.Kind == MethodKind.Procedure)
			{
				if (Kind == MethodKind.Value3 && returnType == null)
					kindMatches = true;
			}
			else if (other.Kind == MethodKind.Function)
			{
				if (Kind == MethodKind.Value3 && returnType != null)
					kindMatches = true;
			}
			try
			{
				// A missing list on either side matches a missing or empty list on the other. For
				// example, no list here matches "()" with count 0 there. Two present lists need
				// equal name counts and equal resolved keys, or equal plain keys when
				// compareSimpleNames is true.
				parametersMatch = (parameters == null && (other.GenericParams == null || other.GenericParams.GetCount() == 0))
					|| (other.GenericParams == null && (parameters == null || parameters.GetCount() == 0))
					|| ((parameters != null && other.GenericParams != null && parameters.GetNameCount() == other.GenericParams.GetNameCount())
						&& (parameters.GetResolvedKey(provider) == other.GenericParams.GetResolvedKey(provider)
							|| (compareSimpleNames && parameters.GetKey(provider) == other.GenericParams.GetKey(provider))));
			}
			catch (ParseException)
			{
				parametersMatch = (0 == System.String.Compare(other.GenericParams.GetString(false), parameters.GetString(false), StringComparison.InvariantCultureIgnoreCase));
			}
			// The return types must both be absent, or both present with equal resolved keys, or
			// equal plain keys when compareSimpleNames allows it.
			returnTypeMatches = (returnType == null && other.ReturnType == null)
				|| ((returnType != null && other.ReturnType != null)
					&& (returnType.GetResolvedKey(provider) == other.ReturnType.GetResolvedKey(provider)
						|| (compareSimpleNames && returnType.GetKey(provider) == other.ReturnType.GetKey(provider))));
			if (kindMatches && parametersMatch && returnTypeMatches && other.IsClassMember == IsClassMember)
				result = true;
			return result;
		}
		
		/// <summary>
		/// kind must be one of kinds. parameterText must be non-null, because its Length is read.
		/// An empty parameterText matches a header with no list, and any other text must equal the
		/// list's key. Return types compare through IReturnReference.IsEqual.
		/// </summary>
		public bool Matches(BranoMex.Prirara.CodeModel.MethodHeaderTypes kinds, string parameterText, IReturnReference otherReturnType, bool isClass, CodeCompletion.CodeCompletionProvider provider)
		{
			bool kindMatches, parametersMatch, returnTypeMatches;
			bool result = false;
			kindMatches = BranoMex.Prirara.CodeModel.MethodHeaderTypes.op_In(kind, kinds);
			parametersMatch = (parameters == null && parameterText.Length == 0) || (parameters != null && parameters.GetKey(provider) == parameterText);
			returnTypeMatches = (returnType == null && otherReturnType == null) || (returnType != null && returnType.IsEqual(otherReturnType, provider));
			if (kindMatches && parametersMatch && returnTypeMatches && isClassMember == isClass)
				result = true;
			return result;
		}
		
		/// <summary>
		/// Compares only by text, with no kind check. Both strings must be non-null, and an empty
		/// string stands for an absent list or return type.
		/// </summary>
		public bool Matches(string parameterText, string returnTypeText, bool isClass, CodeCompletion.CodeCompletionProvider provider)
		{
			bool parametersMatch, returnTypeMatches;
			bool result = false;
			parametersMatch = (parameters == null && parameterText.Length == 0) || (parameters != null && parameters.GetKey(provider) == parameterText);
			returnTypeMatches = (returnType == null && returnTypeText.Length == 0) || (returnType != null && returnType.GetKey(provider) == returnTypeText);
			if (parametersMatch && returnTypeMatches && isClassMember == isClass)
				result = true;
			return result;
		}
		
		/// <summary>
		/// For example, a class function with parameters and a return type gives "class
		/// function{0}", then the parameter code, ": ", the return type code and ";". No space is
		/// added between the keyword and {0}.
		/// </summary>
		public string GetHeaderFormat()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			if (isClassMember)
				result.Append("class ");
			switch (kind)
			{
				case MethodKind.Value1:
					result.Append("constructor");
					break;
				
				case MethodKind.Value2:
					result.Append("finalizer");
					break;
				
				case MethodKind.Value3:
					result.Append("method");
					break;
				
				case MethodKind.Procedure:
					result.Append("procedure");
					break;
				
				case MethodKind.Function:
					result.Append("function");
					break;
				
				case MethodKind.Value6:
					result.Append("operator");
					break;
			}
			result.Append("{0}");
			// A parameter list with no children is left out entirely.
			if (((parameters != null) && (!(parameters.ChildCount == 0))))
				this.parameters.CodeGen(0, result);
			if (returnType != null)
			{
				result.Append(": ");
				this.returnType.CodeGen(0, result);
			}
			result.Append(';');
			return result.ToString();
		}
		
		/// <summary>
		/// Builds the same shape as GetHeaderFormat, but the parameters come from GetSignature, the
		/// return type from ToString, and no semicolon is appended.
		/// </summary>
		public string GetHeaderText()
		{
			StringBuilder result = new StringBuilder();
			if (isClassMember)
				result.Append("class ");
			switch (kind)
			{
				case MethodKind.Value1:
					result.Append("constructor");
					break;
				
				case MethodKind.Value2:
					result.Append("finalizer");
					break;
				
				case MethodKind.Value3:
					result.Append("method");
					break;
				
				case MethodKind.Procedure:
					result.Append("procedure");
					break;
				
				case MethodKind.Function:
					result.Append("function");
					break;
				
				case MethodKind.Value6:
					result.Append("operator");
					break;
			}
			result.Append("{0}");
			if (((parameters != null) && (!(parameters.ChildCount == 0))))
				result.Append(this.parameters.GetSignature());
			if (returnType != null)
				result.AppendFormat(": {0}", returnType.ToString());
			return result.ToString();
		}
		
		/// <summary>
		/// The name that names the method's class (Name): "TFoo" qualifies "TFoo.Bar", and an unnamed
		/// constructor ("constructor TFoo") is named by it whole.
		/// </summary>
		public TypeNameNode ClassName { get { return Name; } }

		public TypeNameNode Name
		{
			get
			{
				return this.name;
			}
		}
		public MethodHeaderNode()
		{
		}
		
		public MethodHeaderNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : 
				base(parser, context)
		{
		}
		
		public MethodHeaderNode(TokenList parser) : 
				base(parser)
		{
		}
		
		public override bool IsKeywordContainer
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// The generic arguments written on the name's last part; null when the header has no name.
		/// </summary>
		public TypeParameterList GenericArgs
		{
			get
			{
				return ((name != null) ? name.GenericArguments : null);
			}
		}
		
		/// <summary>The constraints written after the header ("where T is ...;"); null when none are.</summary>
		public ConstraintClause WhereClause
		{
			get
			{
				return this.whereClause;
			}
		}
		
		/// <summary>
		/// The setter replaces the parsed directive without changing the child nodes.
		/// </summary>
		public ForwardNode Forward
		{
			get
			{
				return this.forward;
			}
			set
			{
				this.forward = value;
			}
		}
		
		/// <summary>The parameter list in parentheses (GenericParams); null when none is written.</summary>
		public ParameterList Parameters
		{
			get
			{
				return this.parameters;
			}
		}

		public ParameterList GenericParams
		{
			get
			{
				return this.parameters;
			}
		}
		
		public IReturnReference ReturnType
		{
			get
			{
				return this.returnType;
			}
		}
		
		/// <summary>
		/// Set only from the keyword in DoParse; it is compared by Matches and printed by the
		/// header builders.
		/// </summary>
		public MethodKind Kind
		{
			get
			{
				return this.kind;
			}
		}
		
		/// <summary>Whether the method is a class (static) method (as IsClassMember).</summary>
		public bool IsStatic { get { return IsClassMember; } }

		/// <summary>Whether the method is a class (static) method (IsClassMember).</summary>
		public bool IsClassMethod
		{
			get
			{
				return this.isClassMember;
			}
		}
		
		/// <summary>
		/// The only writer of isClassMember. It decides the "class " prefix in both header builders
		/// and is compared in all three Matches overloads.
		/// </summary>
		public bool IsClassMember
		{
			get
			{
				return this.isClassMember;
			}
			set
			{
				this.isClassMember = value;
			}
		}
		
		/// <summary>
		/// Null for constructor and finalizer headers, and whenever parsing stopped before the
		/// semicolon.
		/// </summary>
		public SemicolonNode Terminator
		{
			get
			{
				return this.terminator;
			}
		}
		
		public override MessageCode NodeType
		{
			get
			{
				return MessageCode.Value156;
			}
		}
	}
}
