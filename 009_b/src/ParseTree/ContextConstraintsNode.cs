/*
 * Builds parse nodes for query expressions. The head is a keyword, a qualified name, an optional
 * colon and identifier, then in and a source expression, and a chain of clauses follows it.
 * QueryExpression.DoParse peeks at each next token and picks the clause class for its keyword. It
 * attaches each clause as a child and links it to the previous one through Next, so FirstClause
 * heads a singly linked list in source order. Each clause's DoParse reads its own keywords and
 * sub-expressions from the shared TokenList. When a required keyword is absent, it reports the
 * expected token and returns, which leaves the later fields null. Several properties are second
 * names for the same field.
 */
namespace ParseTree
{
	using System;
	using System.Collections.Generic;

	using BranoMex.Prirara.Compiler;
	using BranoMex.Prirara.Compiler.Properties;
	#pragma warning disable 1591
	public class QueryExpression : ParseNode {
		private QualifiedName modifiers;
		private Identifier name;
		private ParseNode expression;
		/// <summary>
		/// Head of the clause chain; it stays null when no clause follows or when the source
		/// expression carries notifications.
		/// </summary>
		private QueryClause firstClause;

		/// <summary>
		/// Expects the current token to be the query's opening keyword. The colon and name are
		/// optional, but a missing in reports an error and returns, leaving Expression and
		/// FirstClause null.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			modifiers = new QualifiedName(Parser, QualifiedNameMode.Value0);
			AddChild(modifiers);
			// A colon after the qualified name introduces an identifier kept in Name; without the
			// colon, Name stays null.
			if (Parser.PeekKind() == Tokens.TokenKind.Colon) {
				AddToken(new ColonNode(Parser, Parser.Current));
				name = new Identifier(Parser);
				AddChild(name);
			}

			if (Parser.PeekKind() != Tokens.TokenKind.In) {
				ReportExpected(Tokens.TokenKind.In, MessageSeverity.Value1);
				return;
			}
			AddToken(new KeywordNode(Parser, Parser.Current));
			expression = ParseNode.ParseExpression(Parser);
			AddChild(expression);

			// Clauses are read only when the source expression parsed without notifications, so an
			// error inside it does not cascade into clause parsing.
			if (expression.Notifications.Count == 0) {
				QueryClause clause = null;
				// Each pass reads one clause. The loop ends at the first token that starts no
				// clause (the default case) or after a clause that carries notifications. For a
				// head followed by where p select x, FirstClause is the WhereClause and its Next
				// is the SelectClause.
				while(true) {
					QueryClause previous = clause;
					switch(Parser.PeekKind()) {
						case Tokens.TokenKind.From:
							clause = new FromClause(Parser);
							break;

						case Tokens.TokenKind.Where:
							clause = new WhereClause(Parser);
							break;

						case Tokens.TokenKind.Let:
							clause = new LetClause(Parser);
							break;

						case Tokens.TokenKind.Order:
							clause = new OrderByClause(Parser);
							break;

						case Tokens.TokenKind.Select:
							clause = new SelectClause(Parser);
							break;

						case Tokens.TokenKind.Group:
							clause = new GroupByClause(Parser);
							break;

						case Tokens.TokenKind.Join:
							clause = new JoinClause(Parser);
							break;

						case Tokens.TokenKind.Skip:
							clause = new SkipClause(Parser);
							break;

						case Tokens.TokenKind.Take:
							clause = new TakeClause(Parser);
							break;

						case Tokens.TokenKind.Reverse:
							clause = new ReverseClause(Parser);
							break;

						case Tokens.TokenKind.Distinct:
							clause = new DistinctClause(Parser);
							break;

						default:
							return;
					}
					AddChild(clause);
					// The first clause becomes the head, and every later one is linked from its
					// predecessor, which keeps source order.
					if (previous != null) previous.Next = clause; else firstClause = clause;

					// A clause with notifications ends the chain: it stays attached and linked,
					// but nothing after it is parsed.
					if (clause.Notifications.Count != 0) return;
				}
			}
		}

		public QueryExpression(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.QueryExpression; }
		}

		/// <summary>
		/// Marks the node as holding keyword tokens, as every clause class in this file also does.
		/// </summary>
		public override bool IsKeywordContainer {
			get { return true; }
		}

		public QualifiedName Modifiers {
			get { return modifiers; }
			set { modifiers = value; }
		}

		public Identifier Name {
			get { return name; }
			set { name = value; }
		}

		public ParseNode Expression {
			get { return expression; }
			set { expression = value; }
		}

		public QueryClause FirstClause {
			get { return firstClause; }
			set { firstClause = value; }
		}
	}

	/// <summary>
	/// Base of all clause nodes; Next points to the following clause in the enclosing query and is
	/// null on the last one.
	/// </summary>
	public abstract class QueryClause : ParseNode {
		private QueryClause next;

		protected QueryClause(TokenList parser) : base(parser) {
		}

		public QueryClause Next {
			get { return next; }
			set { next = value; }
		}
	}

	public class JoinClause : QueryClause {
		private QualifiedName modifiers;
		private ParseNode expression;
		private ParseNode onExpression;
		private ParseNode equalsExpression;
		private QualifiedName intoName;

		/// <summary>
		/// Reads the keyword, a qualified name, in and the source, on and the outer key, equals and
		/// the inner key, then an optional into name. Each missing required keyword reports an
		/// error and returns, so fields after that point stay null. The into name is checked only
		/// after all three expressions are read.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			modifiers = new QualifiedName(Parser, QualifiedNameMode.Value0);
			AddChild(modifiers);

			if (Parser.PeekKind() != Tokens.TokenKind.In) {
				ReportExpected(Tokens.TokenKind.In, MessageSeverity.Value1);
				return;
			}
			AddToken(new KeywordNode(Parser, Parser.Current));
			expression = ParseNode.ParseExpression(Parser);
			AddChild(expression);

			if (Parser.PeekKind() != Tokens.TokenKind.On) {
				ReportExpected(Tokens.TokenKind.On, MessageSeverity.Value1);
				return;
			}
			AddToken(new KeywordNode(Parser, Parser.Current));
			onExpression = ParseNode.ParseExpression(Parser);
			AddChild(onExpression);

			if (Parser.PeekKind() != Tokens.TokenKind.EqualsKeyword) {
				ReportExpected(Tokens.TokenKind.EqualsKeyword, MessageSeverity.Value1);
				return;
			}
			AddToken(new KeywordNode(Parser, Parser.Current));
			equalsExpression = ParseNode.ParseExpression(Parser);
			AddChild(equalsExpression);

			// The into part is optional, and IntoName is null without it.
			if (Parser.PeekKind() == Tokens.TokenKind.Into) {
				AddToken(new KeywordNode(Parser, Parser.Current));
				intoName = new QualifiedName(Parser, QualifiedNameMode.Value0);
				AddChild(intoName);
			}
		}

		public JoinClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.JoinClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public QualifiedName Modifiers {
			get { return modifiers; }
			set { modifiers = value; }
		}

		public ParseNode Expression {
			get { return expression; }
			set { expression = value; }
		}

		public ParseNode OnExpression {
			get { return onExpression; }
			set { onExpression = value; }
		}

		public ParseNode EqualsExpression {
			get { return equalsExpression; }
			set { equalsExpression = value; }
		}

		/// <summary>The outer key, after "on" (as OnExpression).</summary>
		public ParseNode OuterKey {
			get { return onExpression; }
		}

		/// <summary>The inner key, after "equals" (as EqualsExpression).</summary>
		public ParseNode InnerKey {
			get { return equalsExpression; }
		}

		public QualifiedName IntoName {
			get { return intoName; }
			set { intoName = value; }
		}
	}

	public class FromClause : QueryClause {
		private QualifiedName modifiers;
		private Identifier name;
		private ParseNode expression;

		/// <summary>
		/// Same head as the query expression: keyword, qualified name, optional colon and
		/// identifier, then in and the source. Without in, Expression stays null.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			modifiers = new QualifiedName(Parser, QualifiedNameMode.Value0);
			AddChild(modifiers);
			if (Parser.PeekKind() == Tokens.TokenKind.Colon) {
				AddToken(new ColonNode(Parser, Parser.Current));
				name = new Identifier(Parser);
				AddChild(name);
			}

			if (Parser.PeekKind() != Tokens.TokenKind.In) {
				ReportExpected(Tokens.TokenKind.In, MessageSeverity.Value1);
				return;
			}
			AddToken(new KeywordNode(Parser, Parser.Current));
			expression = ParseNode.ParseExpression(Parser);
			AddChild(expression);
		}

		public FromClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.FromClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public QualifiedName Modifiers {
			get { return modifiers; }
			set { modifiers = value; }
		}

		public Identifier Name {
			get { return name; }
			set { name = value; }
		}

		public ParseNode Expression {
			get { return expression; }
			set { expression = value; }
		}
	}

	public class WhereClause : QueryClause {
		private ParseNode interfaceType;

		/// <summary>
		/// Reads the keyword and a single filter expression, which is stored in InterfaceType.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			interfaceType = ParseNode.ParseExpression(Parser);
			AddChild(interfaceType);
		}

		public WhereClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.WhereClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public ParseNode InterfaceType {
			get { return interfaceType; }
			set { interfaceType = value; }
		}
	}

	public class LetClause : QueryClause {
		private QualifiedName modifiers;
		private ParseNode expression;

		/// <summary>
		/// Expects the keyword, a qualified name kept in Modifiers, then an assignment operator and
		/// the bound expression. A missing assign token reports an error and leaves Expression
		/// null.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			modifiers = new QualifiedName(Parser, QualifiedNameMode.Value0);
			if (Parser.PeekKind() != Tokens.TokenKind.Assign) {
				ReportExpected(Tokens.TokenKind.Assign, MessageSeverity.Value1);
				return;
			}
			AddToken(new OperatorNode(Parser, Parser.Current));
			expression = ParseNode.ParseExpression(Parser);
			AddChild(expression);
		}

		public LetClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.LetClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public QualifiedName Modifiers {
			get { return modifiers; }
			set { modifiers = value; }
		}

		public ParseNode Expression {
			get { return expression; }
			set { expression = value; }
		}
	}

	public class OrderByClause : QueryClause {
		/// <summary>
		/// Requires by after the keyword, then reads one or more sort keys separated by commas.
		/// After a key, asc is only recorded as a keyword, while desc also sets Descending. For by
		/// a desc, b the list holds (a, descending) then (b, ascending).
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			if (Parser.PeekKind() != Tokens.TokenKind.By) {
				ReportExpected(Tokens.TokenKind.By, MessageSeverity.Value1);
				return;
			}
			AddToken(new KeywordNode(Parser, Parser.Current));
			while (true) {
				OrderByItem item = new OrderByItem();
				item.ParamType = ParseNode.ParseExpression(Parser);
				AddChild(item.ParamType);
				// The item goes into Parameters while only its expression becomes a child node, so
				// the sort direction is recorded only on the item.
				parameters.Add(item);
				if (Parser.PeekKind() == Tokens.TokenKind.Asc) AddToken(new KeywordNode(Parser, Parser.Current));
				else if (Parser.PeekKind() == Tokens.TokenKind.Desc) {
					AddToken(new KeywordNode(Parser, Parser.Current));
					item.Descending = true;
				}
				if (Parser.PeekKind() == Tokens.TokenKind.Comma) AddToken(new SeparatorNode(Parser, Parser.Current));
				else break;
			}
		}

		/// <summary>
		/// Sort keys in source order; created with the node and filled by DoParse.
		/// </summary>
		private List<OrderByItem> parameters = new List<OrderByItem>();

		public OrderByClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.OrderByClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public List<OrderByItem> Parameters {
			get { return parameters; }
		}
	}

	/// <summary>
	/// One sort key of an order-by clause: the expression plus whether it sorts descending, which
	/// is false unless set.
	/// </summary>
	public class OrderByItem {
		private ParseNode paramType;
		private bool descending;

		public OrderByItem(ParseNode node, bool isDescending) {
			paramType = node;
			descending = isDescending;
		}

		public OrderByItem() {
		}

		public ParseNode ParamType {
			get { return paramType; }
			set { paramType = value; }
		}

		/// <summary>The expression ordered by (as ParamType).</summary>
		public ParseNode Expression {
			get { return paramType; }
		}

		public bool Descending {
			get { return descending; }
			set { descending = value; }
		}
	}

	public class SelectClause : QueryClause {
		private ParseNode valueType;
		private QualifiedName intoName;

		/// <summary>
		/// Reads the keyword and the projected expression, then an optional into with a
		/// continuation name; IntoName stays null when into is absent.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			valueType = ParseNode.ParseExpression(Parser);
			AddChild(valueType);
			if (Parser.PeekKind() == Tokens.TokenKind.Into) {
				AddToken(new KeywordNode(Parser, Parser.Current));
				intoName = new QualifiedName(Parser, QualifiedNameMode.Value0);
				AddChild(intoName);
			}
		}

		public SelectClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.SelectClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public ParseNode ValueType {
			get { return valueType; }
			set { valueType = value; }
		}

		public QualifiedName IntoName {
			get { return intoName; }
			set { intoName = value; }
		}
	}

	public class GroupByClause : QueryClause {
		private ParseNode expression;
		private ParseNode element;
		private QualifiedName intoName;
		/// <summary>
		/// True only when the element expression came before by.
		/// </summary>
		private bool elementFirst;

		/// <summary>
		/// Accepts two orders. With by first (keyword, by k, select e), Expression is k, Element is
		/// e, the select part is optional and IsElementFirst stays false. Otherwise (keyword, e, by
		/// k), the element is read first and IsElementFirst becomes true. In that form a missing by
		/// reports an error and returns before any into is read.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			if (Parser.PeekKind() == Tokens.TokenKind.By) {
				AddToken(new KeywordNode(Parser, Parser.Current));
				expression = ParseNode.ParseExpression(Parser);
				AddChild(expression);
				if (Parser.PeekKind() == Tokens.TokenKind.Select) {
					AddToken(new KeywordNode(Parser, Parser.Current));
					element = ParseNode.ParseExpression(Parser);
					AddChild(element);
				}
			} else {
				elementFirst = true;
				element = ParseNode.ParseExpression(Parser);
				AddChild(element);
				if (Parser.PeekKind() != Tokens.TokenKind.By) {
					ReportExpected(Tokens.TokenKind.By, MessageSeverity.Value1);
					return;
				}
				AddToken(new KeywordNode(Parser, Parser.Current));
				expression = ParseNode.ParseExpression(Parser);
				AddChild(expression);
			}

			// Either form may end in into and a qualified name, which is stored in IntoName.
			if (Parser.PeekKind() == Tokens.TokenKind.Into) {
				AddToken(new KeywordNode(Parser, Parser.Current));
				intoName = new QualifiedName(Parser, QualifiedNameMode.Value0);
				AddChild(intoName);
			}
		}

		public GroupByClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.GroupByClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public ParseNode Expression {
			get { return expression; }
			set { expression = value; }
		}

		public ParseNode Element {
			get { return element; }
			set { element = value; }
		}

		/// <summary>The element expression (Element), as the query translation names it.</summary>
		public ParseNode GroupElement { get { return element; } }

		public QualifiedName IntoName {
			get { return intoName; }
			set { intoName = value; }
		}

		public bool IsElementFirst {
			get { return elementFirst; }
			set { elementFirst = value; }
		}
	}

	public class TakeClause : QueryClause {
		private ParseNode valueExpr;
		/// <summary>
		/// True when while followed the keyword, so the expression is a condition rather than a
		/// count.
		/// </summary>
		private bool isConstant;

		/// <summary>
		/// An optional while after the keyword sets IsConstant. The expression that follows is
		/// stored in ValueExpr, which TypeName also returns.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			if (Parser.PeekKind() == Tokens.TokenKind.While) {
				AddToken(new KeywordNode(Parser, Parser.Current));
				isConstant = true;
			}
			valueExpr = ParseNode.ParseExpression(Parser);
			AddChild(valueExpr);
		}

		public TakeClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.TakeClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public ParseNode ValueExpr {
			get { return valueExpr; }
			set { valueExpr = value; }
		}

		/// <summary>The count or condition (as ValueExpr; the skip clause holds its own as TypeName).</summary>
		public ParseNode TypeName {
			get { return valueExpr; }
		}

		public bool IsConstant {
			get { return isConstant; }
			set { isConstant = value; }
		}
	}

	/// <summary>
	/// Same structure as TakeClause: "skip n" or "skip while cond", with the expression stored in
	/// TypeName.
	/// </summary>
	/// <summary>"reverse" in a query: the sequence so far in reverse order; the keyword only.</summary>
	public class ReverseClause : QueryClause {
		/// <summary>
		/// Records only the keyword, because the clause has no operands.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
		}

		public ReverseClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.ReverseClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}
	}

	/// <summary>"distinct" in a query: the sequence so far without repeats; the keyword only.</summary>
	public class DistinctClause : QueryClause {
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
		}

		public DistinctClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.DistinctClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}
	}

	public class SkipClause : QueryClause {
		private ParseNode typeName;
		private bool isConstant;

		/// <summary>
		/// Mirrors TakeClause: an optional while sets IsConstant, and the following expression
		/// lands in TypeName, which ValueExpr also returns.
		/// </summary>
		protected override void DoParse() {
			AddToken(new KeywordNode(Parser, Parser.Current));
			if (Parser.PeekKind() == Tokens.TokenKind.While) {
				AddToken(new KeywordNode(Parser, Parser.Current));
				isConstant = true;
			}
			typeName = ParseNode.ParseExpression(Parser);
			AddChild(typeName);
		}

		public SkipClause(TokenList parser) : base(parser) {
		}

		public override MessageCode NodeType {
			get { return MessageCode.SkipClause; }
		}

		public override bool IsKeywordContainer {
			get { return true; }
		}

		public ParseNode TypeName {
			get { return typeName; }
			set { typeName = value; }
		}

		/// <summary>The count or condition (as TypeName; the take clause holds its own as ValueExpr).</summary>
		public ParseNode ValueExpr {
			get { return typeName; }
		}

		public bool IsConstant {
			get { return isConstant; }
			set { isConstant = value; }
		}
	}
}
