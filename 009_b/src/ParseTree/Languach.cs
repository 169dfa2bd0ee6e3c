// The Finish handlers name a type name's generic parameter list (the TypeParameterList child of a TypeNameNode) GenericParametersNode.
global using GenericParametersNode = ParseTree.TypeParameterList;
namespace ParseTree
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	using BranoMex.Prirara.Compiler;
	using BranoMex.Prirara.Compiler.Properties;
	#pragma warning disable 1591
	/// <summary>
	/// An angle-bracketed list of type parameter names, or a single generic keyword between the
	/// brackets. IsComplete becomes true only when the closing bracket is reached.
	/// </summary>
	public sealed class TypeParameterList : SyntaxNode {
		private TypeParameterKeyword keyword;

		/// <summary>
		/// Adds the current angle bracket as a child and advances past it. What follows is either
		/// the generic keyword directly followed by &gt;, or parameter nodes separated by commas up
		/// to &gt;; for example, &lt;T, U&gt; gives two Units. Any other token reports the expected
		/// token and returns with IsComplete still false.
		/// </summary>
		protected override void DoParse() {
			TypeParameterNode unit;
			AngleBracketNode openBracket = new AngleBracketNode(Parser, Parser.Current);
			AddChild(openBracket);
			Parser.Next(this);
			AngleBracketNode closeBracket;
			if (Parser.PeekKind() == Tokens.TokenKind.GenericKeyword) {
				keyword = new TypeParameterKeyword(Parser, Parser.Current);
				AddToken(keyword);
				if (Parser.PeekKind() == Tokens.TokenKind.Greater) {
					closeBracket = new AngleBracketNode(Parser, Parser.Current);
					AddToken(closeBracket);
					// Each bracket records the other in Matches, so the pair can be found from
					// either side.
					closeBracket.Matches.Add(openBracket);
					openBracket.Matches.Add(closeBracket);
				} else {
					ReportExpected(Tokens.TokenKind.Greater, MessageSeverity.Value1);
					return;
				}
			} else while(true) {
				unit = new TypeParameterNode(Parser);
				units.Add(unit);
				AddChild(unit);
				if (Parser.PeekKind() == Tokens.TokenKind.Greater) {
					closeBracket = new AngleBracketNode(Parser, Parser.Current);
					AddToken(closeBracket);
					closeBracket.Matches.Add(openBracket);
					openBracket.Matches.Add(closeBracket);
					break;
				}
				if (Parser.PeekKind() == Tokens.TokenKind.Comma) AddToken(new SeparatorNode(Parser, Parser.Current));
				else {
					ReportExpected(Tokens.TokenKind.Comma, MessageSeverity.Value1);
					return;
				}
			}
			// Reached only after a closing bracket, on either path.
			complete = true;
		}

		/// <summary>
		/// Parameter nodes in source order; the list stays empty for the keyword form.
		/// </summary>
		private TypeParameterNodeList units = new TypeParameterNodeList();
		private bool complete = false;

		public TypeParameterList() {
		}

		public TypeParameterList(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public TypeParameterList(TokenList parser) : base(parser) {
		}

		public TypeParameterNodeList Units {
			get { return units; }
		}

		/// <summary>The parameter nodes (Units), as the Finish handlers count a type name's generic parameters.</summary>
		public TypeParameterNodeList Parameters {
			get { return Units; }
		}

		/// <summary>The parameters' names (Items), as the completion of a method's type parameters reads them.</summary>
		public System.Collections.Generic.List<string> Arguments {
			get { return Items; }
		}

		/// <summary>The parameters' names in order, as written (a new list on each read).</summary>
		public System.Collections.Generic.List<string> Items {
			// Builds a fresh list on each read and puts null where a parameter lacks a name node,
			// so the count always equals Units.Count.
			get {
				System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
				if (units != null)
					for (int index = 0; index < units.Count; index++)
						names.Add(units[index].Name != null ? units[index].Name.GetString(false) : null);
				return names;
			}
		}

		/// <summary>
		/// The place of the parameter with this name, compared without regard to case as names
		/// are; -1 when there is none.
		/// </summary>
		public int IndexOf(string name) {
			if (units == null || name == null) return -1;
			// Both sides are upper-cased with the same helper, so for <T, Key> a lookup of key
			// returns 1. The first match wins.
			string key = CoreModel.Helpers.ToUpperFast(name);
			for (int index = 0; index < units.Count; index++)
				if (units[index].Name != null && CoreModel.Helpers.ToUpperFast(units[index].Name.GetString(false)) == key) return index;
			return -1;
		}

		public override MessageCode NodeType {
			get { return MessageCode.TypeParameterList; }
		}

		public TypeParameterKeyword Keyword {
			get { return keyword; }
		}

		public bool IsComplete {
			get { return complete; }
			set { complete = value; }
		}
	}

	public class TypeParameterNodeList : NodeList {
		/// <summary>
		/// The typed indexer casts each stored node to TypeParameterNode, so any other node type
		/// stored in the list fails on read.
		/// </summary>
		private void Set(int index, TypeParameterNode node) { base[index] = node; }
		private TypeParameterNode Get(int index) { return (TypeParameterNode)base[index]; }

		public TypeParameterNodeList() {
		}

		public TypeParameterNodeList(SyntaxNode parent) : base(parent) {
		}

		[System.Runtime.CompilerServices.IndexerName("Item")]
		public TypeParameterNode this[int index] {
			get { return Get(index); }
			set { Set(index, value); }
		}
	}

	public sealed class TypeParameterNode : SyntaxNode {
		private Identifier name;

		/// <summary>
		/// A parameter is a single identifier added as the only child.
		/// </summary>
		protected override void DoParse() {
			name = new Identifier(Parser);
			AddChild(name);
		}

		public TypeParameterNode() {
		}

		public TypeParameterNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public TypeParameterNode(TokenList parser) : base(parser) {
		}

		public Identifier Name {
			get { return name; }
		}

		public override MessageCode NodeType {
			get { return MessageCode.TypeParameterNode; }
		}
	}

	public sealed class TypeParameterKeyword : TokenNode {
		public TypeParameterKeyword() {
		}

		public TypeParameterKeyword(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public TypeParameterKeyword(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.TypeParameterKeyword; }
		}
	}

	/// <summary>
	/// One or more parenthesized argument groups in a row, all gathered into Labels.
	/// </summary>
	public sealed class ArgumentList : SyntaxNode {
		private enum ArgumentParseState {
			Argument,
			Separator,
		}

		private SyntaxNode selector;
		private List<Argument> labels = new List<Argument>();

		/// <summary>
		/// Puts the given node first among the children and keeps it as Selector, so the arguments
		/// follow it in child order.
		/// </summary>
		protected ArgumentList(TokenList parser, SyntaxNode node) : base(parser) {
			InsertChild(0, node);
			selector = node;
		}

		public ArgumentList(TokenList parser) : base(parser) {
		}

		/// <summary>
		/// The outer loop reads each group that starts with an open parenthesis, so (a)(b, c)
		/// yields three arguments in one list. The method returns when no further parenthesis
		/// follows. Inside a group, the state alternates between reading an argument and reading a
		/// comma or the closing parenthesis; () adds no argument.
		/// </summary>
		protected override void DoParse() {
			while(true) {
				if (Parser.PeekKind() != Tokens.TokenKind.OpenParenthesis) break;

				ArgumentParseState state;
				bool done;
				ParenthesisNode openParenthesis = new ParenthesisNode(Parser, Parser.Current);
				AddChild(openParenthesis);
				Parser.Next(this);
				ParenthesisNode closeParenthesis;
				if (Parser.PeekKind() == Tokens.TokenKind.CloseParenthesis) {
					closeParenthesis = new ParenthesisNode(Parser, Parser.Current);
					AddToken(closeParenthesis);
					closeParenthesis.Matches.Add(openParenthesis);
					openParenthesis.Matches.Add(closeParenthesis);
				} else {
					state = ArgumentParseState.Argument;
					done = false;
					while(true) {
						if (done) break;
						Tokens.TokenKind kind = Parser.PeekKind();
						// A semicolon or end token before the closing parenthesis reports an
						// unterminated list and stops the whole parse.
						if (kind == Tokens.TokenKind.Semicolon || kind == Tokens.TokenKind.End) {
							AttachNotification(MessageKind.Syntax, Resources.UnterminatedList, MessageSeverity.Value1);
							return;
						}

						switch(state) {
							case ArgumentParseState.Argument:
								Argument argument = new Argument(Parser);
								labels.Add(argument);
								AddChild(argument);
								state = ArgumentParseState.Separator;
								break;

							case ArgumentParseState.Separator:
								if (Parser.PeekKind() == Tokens.TokenKind.CloseParenthesis) {
									closeParenthesis = new ParenthesisNode(Parser, Parser.Current);
									AddToken(closeParenthesis);
									closeParenthesis.Matches.Add(openParenthesis);
									openParenthesis.Matches.Add(closeParenthesis);
									done = true;
								} else if (Parser.PeekKind() == Tokens.TokenKind.Comma) AddToken(new SeparatorNode(Parser, Parser.Current));
								else {
									// Any token other than a comma or a closing parenthesis after
									// an argument reports a missing comma and returns.
									ReportExpected(Tokens.TokenKind.Comma, MessageSeverity.Value1);
									return;
								}

								state = ArgumentParseState.Argument;
								break;
						}
					}
				}
			}
		}

		public SyntaxNode Selector {
			get { return selector; }
		}

		public List<Argument> Labels {
			get { return labels; }
		}

		/// <summary>The arguments in source order (Labels).</summary>
		public List<Argument> Arguments {
			get { return labels; }
		}

		public override MessageCode NodeType {
			get { return MessageCode.ArgumentList; }
		}
	}

	public sealed partial class Argument : SyntaxNode {
		private OperatorNode assignOperator;
		private ParseNode expression;
		private ParseNode namedValue;

		/// <summary>
		/// A leading var or out marks a declared variable. The next token must be a keyword or an
		/// identifier and is read as a Designator; otherwise an error is attached and Expression
		/// stays null.
		/// </summary>
		protected override void DoParse() {
			if (Parser.PeekKind() == Tokens.TokenKind.Var) {
				AddToken(new KeywordNode(Parser, Parser.Current));
				isVar = true;
			} else if (Parser.PeekKind() == Tokens.TokenKind.Out) {
				AddToken(new KeywordNode(Parser, Parser.Current));
				isOut = true;
			}

			if (isVar || isOut) if (Parser.Current.IsKeyword || Parser.PeekKind() == Tokens.TokenKind.Identifier) {
				expression = new Designator(Parser);
				AddChild(expression);
			} else AttachNotification(MessageKind.Syntax, Resources.IdentifierExpected, MessageSeverity.Value1);
			else {
				// Looks one token past the current one, where an assign means the name = value
				// form. The name is read as an ordinary expression first. The assign and the
				// value, stored in NamedValue, are taken only if the assign is still the next
				// token once that expression is parsed.
				bool named = Parser.PeekNext() != null && Parser.PeekNext().Kind == Tokens.TokenKind.Assign;
				expression = ParseNode.ParseExpression(Parser);
				AddChild(expression);
				if (named && Parser.PeekKind() == Tokens.TokenKind.Assign) {
					assignOperator = new OperatorNode(Parser, Parser.Current);
					AddToken(assignOperator);
					namedValue = ParseNode.ParseExpression(Parser);
					AddChild(namedValue);
				}
			}
		}

		private bool isVar = false;
		private bool isOut = false;

		public Argument() {
		}

		public Argument(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public Argument(TokenList parser) : base(parser) {
		}

		public bool IsVar {
			get { return isVar; }
		}

		public bool IsOut {
			get { return isOut; }
		}

		public ParseNode Expression {
			get { return expression; }
		}

		public ParseNode NamedValue {
			get { return namedValue; }
		}

		public OperatorNode AssignOperator {
			get { return assignOperator; }
		}

		public override MessageCode NodeType {
			get { return MessageCode.Argument; }
		}
	}

	public sealed class ParenthesisNode : TokenNode, IMatchingToken {
		/// <summary>
		/// Holds the partner parenthesis, filled by ArgumentList when it closes a group.
		/// </summary>
		private readonly NodeList matches = new NodeList();

		public ParenthesisNode() {
		}

		public ParenthesisNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public ParenthesisNode(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.ParenthesisNode; }
		}

		public NodeList Matches {
			get { return matches; }
		}

		public MatchKind MatchKind {
			get { return MatchKind.Value1; }
		}
	}

	public class SetConstructor : ParseNode {
		private enum SetParseState {
			Expression,
			Separator,
		}

		/// <summary>
		/// Reads a bracketed list whose items are single expressions or lower..upper ranges. For
		/// example, [1..3, 5] gives Items of a RangeNode with Getter 1 and Setter 3, followed by
		/// the node for 5. The InSetConstructor flag is set on the shared parser for the duration
		/// and cleared on each exit path, so it does not remain set for expressions parsed
		/// afterwards.
		/// </summary>
		protected override void DoParse() {
			SetParseState state;
			bool done;
			BracketNode openBracket = new BracketNode(Parser, Parser.Current);
			AddChild(openBracket);
			Parser.Next(this);
			Parser.Flags = Parser.Flags | ParserState.InSetConstructor;
			state = SetParseState.Expression;
			done = false;
			BracketNode closeBracket;
			if (Parser.PeekKind() == Tokens.TokenKind.CloseBracket) {
				closeBracket = new BracketNode(Parser, Parser.Current);
				AddToken(closeBracket);
				closeBracket.Matches.Add(openBracket);
				openBracket.Matches.Add(closeBracket);
			} else {
				// The loop also stops when the parser reports AtEnd, falling through to the flag
				// reset at the end.
				while (!done && !Parser.AtEnd) {
					Tokens.TokenKind kind = Parser.PeekKind();
					if (kind == Tokens.TokenKind.Semicolon || kind == Tokens.TokenKind.End) {
						AttachNotification(MessageKind.Syntax, Resources.UnterminatedList, MessageSeverity.Value1);
						Parser.Flags = Parser.Flags & ~ParserState.InSetConstructor;
						return;
					}

					switch (state) {
						case SetParseState.Expression:
							ParseNode item = ParseNode.ParseExpression(Parser);
							AddChild(item);
							if (Parser.PeekKind() == Tokens.TokenKind.DotDot) {
								AddToken(new OperatorNode(Parser, Parser.Current));
								ParseNode upper = ParseNode.ParseExpression(Parser);
								AddChild(upper);
								// The range node is built without a parser and only stored in
								// Items, while its two bounds are the children.
								RangeNode range = new RangeNode();
								range.Getter = item;
								range.Setter = upper;
								items.Add(range);
							} else {
								items.Add(item);
							}
							state = SetParseState.Separator;
							break;

						case SetParseState.Separator:
							if (Parser.PeekKind() == Tokens.TokenKind.CloseBracket) {
								closeBracket = new BracketNode(Parser, Parser.Current);
								AddToken(closeBracket);
								closeBracket.Matches.Add(openBracket);
								openBracket.Matches.Add(closeBracket);
								done = true;
							} else if (Parser.PeekKind() == Tokens.TokenKind.Comma) {
								AddToken(new SeparatorNode(Parser, Parser.Current));
							} else {
								ReportExpected(Tokens.TokenKind.Comma, MessageSeverity.Value1);
								Parser.Flags = Parser.Flags & ~ParserState.InSetConstructor;
								return;
							}
							state = SetParseState.Expression;
							break;
					}
				}
			}
			Parser.Flags = Parser.Flags & ~ParserState.InSetConstructor;
		}

		/// <summary>
		/// Joins the children's text in order, adding a space after each comma token, so
		/// comma-separated items read with a space after each comma.
		/// </summary>
		public override string ToString() {
			StringBuilder builder = new StringBuilder("");
			foreach (SyntaxNode child in this) {
				builder.Append(child.ToString());
				if (child.Token.Kind == Tokens.TokenKind.Comma) builder.Append(' ');
			}
			return builder.ToString();
		}

		private List<SyntaxNode> items = new List<SyntaxNode>();

		public SetConstructor(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.SetConstructor; }
		}

		public List<SyntaxNode> Items {
			get { return items; }
		}
	}

	/// <summary>
	/// Square bracket token; SetConstructor links the open and close pair through Matches.
	/// </summary>
	public sealed class BracketNode : TokenNode, IMatchingToken {
		private readonly NodeList matches = new NodeList();

		public BracketNode() {
		}

		public BracketNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public BracketNode(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.BracketNode; }
		}

		public NodeList Matches {
			get { return matches; }
		}

		public MatchKind MatchKind {
			get { return MatchKind.Value1; }
		}
	}

	/// <summary>
	/// Holds a range's lower bound in Getter and its upper bound in Setter, as SetConstructor fills
	/// them.
	/// </summary>
	public sealed class RangeNode : SyntaxNode {
		private ParseNode getter;
		private ParseNode setter;

		public RangeNode() {
		}

		public RangeNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public RangeNode(TokenList parser) : base(parser) {
		}

		public ParseNode Getter {
			get { return getter; }
			set { getter = value; }
		}

		public ParseNode Setter {
			get { return setter; }
			set { setter = value; }
		}

		public override MessageCode NodeType {
			get { return MessageCode.RangeNode; }
		}
	}

	public sealed class ColonNode : TokenNode {
		public ColonNode() {
		}

		public ColonNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public ColonNode(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.ColonNode; }
		}
	}

	public sealed class LiteralNode : TokenNode {
		/// <summary>
		/// String literal tokens give their Value, and any other token gives its raw Text.
		/// </summary>
		public string GetValue() {
			if (Token is StringLiteralToken) return ((StringLiteralToken)Token).Value; else return Token.Text;
		}

		/// <summary>The literal's text (as GetValue()).</summary>
		public string Value {
			get { return GetValue(); }
		}

		public LiteralNode() {
		}

		public LiteralNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
		}

		public LiteralNode(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.LiteralNode; }
		}
	}

	public sealed class GenericTypeName : SyntaxNode {
		private SyntaxNode baseName;
		private TypeParameterList typeParameters;

		/// <summary>
		/// Appends a backtick and the parameter count to the base name's text, formatted with the
		/// invariant culture; List with &lt;K, V&gt; gives List`2.
		/// </summary>
		private string GetFullName() {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}`{1}", BaseName.GetString(false), typeParameters.Units.Count);
		}

		/// <summary>
		/// Takes its reader and token from the base name node, then adds the name and the parameter
		/// list as children, in that order.
		/// </summary>
		public GenericTypeName(SyntaxNode node, TypeParameterList parameters) : base(node.Reader, node.Token) {
			AddChild(node);
			AddChild(parameters);
			baseName = node;
			typeParameters = parameters;
		}

		public SyntaxNode BaseName {
			get { return baseName; }
		}

		public TypeParameterList TypeParameters {
			get { return typeParameters; }
		}

		public string FullName {
			get { return GetFullName(); }
		}

		public override MessageCode NodeType {
			get { return MessageCode.GenericTypeName; }
		}
	}
}
