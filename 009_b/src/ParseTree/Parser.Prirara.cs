/*
 * Builds parse-tree nodes for routine-level syntax: keyword expressions, anonymous methods,
 * parameter lists and parameters, attribute sections with their arguments, and method
 * declarations. Each node's DoParse reads from the shared TokenList reader, peeking at the next
 * token kind to choose a branch and consuming tokens into child nodes, so nodes are built in
 * source order as the reader advances. Opening and closing brackets or parentheses are linked to
 * each other through their Matches lists. Syntax errors are reported through ReportExpected or
 * AttachNotification, and the parse of that node stops there. Parameter and parameter-list keys
 * are built on first request and cached, giving strings that compare signatures by parameter types
 * alone, while attribute lookups match names with or without an "attribute" suffix.
 */
namespace ParseTree
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class KeywordExpression1 : ParseNode
	{
		/// <summary>
		/// The whole expression is the single keyword at the reader's current token, taken as this
		/// node's only child.
		/// </summary>
		protected override void DoParse() => Consume(new KeywordNode(Reader, Reader.CurrentToken));
		public KeywordExpression1(TokenList reader) : base(reader) { }

		public override MessageCode NodeType { get => MessageCode.KeywordExpression1; }
		public override bool IsKeywordContainer { get => true; }
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class KeywordExpression2 : ParseNode
	{
		/// <summary>
		/// Parses exactly like KeywordExpression1; only NodeType tells the two apart.
		/// </summary>
		protected override void DoParse() => Consume(new KeywordNode(Reader, Reader.CurrentToken));
		public KeywordExpression2(TokenList reader) : base(reader) { }

		public override MessageCode NodeType { get => MessageCode.KeywordExpression2; }
		public override bool IsKeywordContainer { get => true; }
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public sealed class AnonymousMethodExpression : ParseNode
	{
		private ParameterList variables;
		private IReturnReference typeSpec;
		private Statement body;
		protected override void DoParse()
		{
			// The leading keyword is consumed without checking its kind, so the caller must have
			// positioned the reader on it.
			Consume(new KeywordNode(Reader, Reader.CurrentToken));
			// Each part after the keyword is optional and is tried in a fixed order: parameter
			// list, then ": return type", then a stray semicolon, then the body. A part written
			// out of that order is not picked up.
			if (Reader.PeekKind() == Tokens.TokenKind.OpenParen) { variables = new ParameterList(Reader); Add(variables); }
			if (Reader.PeekKind() == Tokens.TokenKind.Colon) { Consume(new ColonNode(Reader, Reader.CurrentToken)); typeSpec = new IReturnReference(Reader); Add(typeSpec); }
			if (Reader.PeekKind() == Tokens.TokenKind.Semicolon) Consume(new SemicolonNode(Reader, Reader.CurrentToken));
			// Only a body starting with Begin is accepted; any other token attaches an error and
			// leaves Body null, while Variables and TypeSpec may still be set.
			if (Reader.PeekKind() == Tokens.TokenKind.Begin) { body = new Statement(Reader); Add(body); }
			else AttachNotification(MessageKind.Error, BranoMex.Prirara.Compiler.Properties.Resources.__n77adafa3c417606db17952aa, MessageSeverity.Value1);
		}
		public AnonymousMethodExpression(TokenList reader) : base(reader) { }

		public override bool IsKeywordContainer { get => true; }
		public ParameterList Variables { get => variables; }
		public IReturnReference TypeSpec { get => typeSpec; }
		public Statement Body { get => body; }
		public override MessageCode NodeType => MessageCode.AnonymousMethodExpression;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public sealed class ParameterList : SyntaxNode
	{
		private ParenthesisNode closingParen;
		private string resolvedKey = null;
		private string key = null;
		private System.Collections.Generic.List<Parameter> items = new System.Collections.Generic.List<Parameter>();
		protected override void DoParse()
		{
			bool done; Parameter parameter; AttributeSectionCollection attributes;
			// The opening token is taken as the reader's current token, whatever it is; its kind
			// then decides which token closes the list.
			ParenthesisNode openingParen = new ParenthesisNode(Reader, Reader.CurrentToken);
			Consume(openingParen);
			Reader.SetCurrentNode(this);
			done = false;
			// A type's generic parameters ("<T>", TypeSection) close at ">".
			Tokens.TokenKind closing = openingParen.Token.Kind == Tokens.TokenKind.LessThan ? Tokens.TokenKind.GreaterThan : Tokens.TokenKind.CloseParen;
			// An empty list such as "()" is closed at once, with both tokens linked through
			// Matches and no Parameter added, so GetCount returns 0.
			if (Reader.PeekKind() == closing)
			{
				closingParen = new ParenthesisNode(Reader, Reader.CurrentToken);
				Consume(closingParen);
				closingParen.Matches.Add(openingParen);
				openingParen.Matches.Add(closingParen);
				return;
			}
			// Each pass reads any attribute sections, then one Parameter, then either the closing
			// token (end of list) or a semicolon (next parameter). For "(a: Integer; var b, c:
			// String)" this runs twice and items holds two parameters.
			do
			{
				attributes = ParseAttributes();
				parameter = new Parameter(Reader, attributes);
				Add(parameter);
				items.Add(parameter);
				if (Reader.PeekKind() == closing)
				{
					closingParen = new ParenthesisNode(Reader, Reader.CurrentToken);
					Consume(closingParen);
					closingParen.Matches.Add(openingParen);
					openingParen.Matches.Add(closingParen);
					return;
				}
				// Anything other than the closing token or a semicolon is an error; ParseUntil
				// skips ahead to a token that can end or follow a header, with no closing token
				// recorded, so ClosingToken stays null.
				if (Reader.PeekKind() != Tokens.TokenKind.Semicolon)
				{
					ReportExpected(Tokens.TokenKind.CloseParen, MessageSeverity.Value1);
					ParseUntil(new Tokens.TokenKind[] { Tokens.TokenKind.CloseParen, Tokens.TokenKind.Begin, Tokens.TokenKind.Method, Tokens.TokenKind.End, Tokens.TokenKind.Function, Tokens.TokenKind.Procedure, Tokens.TokenKind.Value76, Tokens.TokenKind.Value114 }, false);
					return;
				}
				Consume(new SemicolonNode(Reader, Reader.CurrentToken));
			} while (!done);
		}

		/// <summary>
		/// Rebuilds the text from the child nodes in order, writing each semicolon child as ";" and
		/// every other child through its own ToString.
		/// </summary>
		public override string ToString()
		{
			var lStr = new System.Text.StringBuilder("");
			if (this != null)
			{
				SyntaxNode node;
				System.Collections.IEnumerator enumerator = GetEnumerator();
				while (true)
				{
					if (!enumerator.MoveNext())
					{
						break;
					}
					node = (SyntaxNode)enumerator.Current;
					if (node.Token.Kind == Tokens.TokenKind.Semicolon) { lStr.Append(';'); continue; }
					lStr.Append(node.ToString());
				}
			}
			return lStr.ToString();
		}

		/// <summary>
		/// Joins each parameter's signature with "; " inside parentheses, e.g. "(a: Integer; var b,
		/// c: String)"; an empty list gives "()".
		/// </summary>
		public string GetSignature()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder("");
			result.Append('(');
			int index;
			int last = items.Count - 1;
			index = 0;
			// The do-while with last raised by one visits indexes 0 to Count-1, like a for loop,
			// and the guard skips it when items is empty.
			if (index <= last) { last++; do { if (index > 0) result.Append("; "); result.Append(items[index].GetSignature()); index++;  } while (index != last); }
			result.Append(')');
			return result.ToString();
		}

		public override bool IsEqual(SyntaxNode other, CodeCompletion.CodeCompletionProvider provider)
		{
			// A null other counts as equal only when this list's resolved key is empty, which is
			// the case for a list with no Parameter children or only parameters without names.
			if (other == null) return GetResolvedKey(provider).Length == 0;
			bool result = false;
			// Two parameter lists are compared only by their resolved keys, so names do not
			// matter: "(a: Integer)" and "(x: Integer)" are equal. A different key returns false
			// without falling back to the base comparison.
			if (other is ParameterList) { if (((ParameterList)other).GetResolvedKey(provider) == GetResolvedKey(provider)) return true; }
			else result = base.IsEqual(other, provider);
			return result;
		}

		/// <summary>
		/// Concatenates the resolved keys of the Parameter children in order. The result is cached
		/// in resolvedKey on the first call and reused after, even if a later call passes another
		/// provider.
		/// </summary>
		public string GetResolvedKey(CodeCompletion.CodeCompletionProvider provider)
		{
			if (resolvedKey == null)
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder("");
				if (this != null)
				{
					SyntaxNode node;
					System.Collections.IEnumerator enumerator = GetEnumerator();
					while (true)
					{
						if (!enumerator.MoveNext())
						{
							break;
						}
						node = (SyntaxNode)enumerator.Current;
						if (node is Parameter) builder.Append(((Parameter)node).GetResolvedKey(provider));
					}
				}
				resolvedKey = builder.ToString();
			}
			return resolvedKey;
		}

		/// <summary>
		/// Same as GetResolvedKey but from each parameter's type as written, with no type
		/// resolution; cached in key on the first call.
		/// </summary>
		public string GetKey(CodeCompletion.CodeCompletionProvider provider)
		{
			if (key == null)
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder("");
				if (this != null)
				{
					SyntaxNode node;
					System.Collections.IEnumerator enumerator = GetEnumerator();
					while (true)
					{
						if (!enumerator.MoveNext())
						{
							break;
						}
						node = (SyntaxNode)enumerator.Current;
						if (node is Parameter) builder.Append(((Parameter)node).GetKey(provider));
					}
				}
				key = builder.ToString();
			}
			return key;
		}

		/// <summary>
		/// Counts Parameter entries, not names: "(a, b: Integer; c: String)" gives 2.
		/// </summary>
		public int GetCount() => items.Count;

		public Parameter GetItem(int index) => items[index];

		/// <summary>
		/// Sums the names of every parameter: "(a, b: Integer; c: String)" gives 3, where GetCount
		/// gives 2.
		/// </summary>
		public int GetNameCount()
		{
			int count = 0;
			if (items != null)
			{
				Parameter parameter;
				System.Collections.Generic.IEnumerator<Parameter> enumerator = ((System.Collections.Generic.IEnumerable<Parameter>)items).GetEnumerator();
				while (true)
				{
					if (!enumerator.MoveNext())
					{
						break;
					}
					parameter = enumerator.Current; count += parameter.Names.Count;
				}
			}
			return count;
		}

		public ParameterList() { }
		public ParameterList(TokenList reader, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(reader, context) { }
		public ParameterList(TokenList reader) : base(reader) { }

		public override MessageCode NodeType => MessageCode.ParameterList;
		public ParenthesisNode ClosingToken { get => closingParen; }
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public sealed partial class Parameter : SyntaxNode
	{
		private KeywordNode modifier;
		private IReturnReference typeSpec;
		private ParseNode initializer;
		private bool hasInitializer = false;
		private System.Collections.Generic.List<QualifiedName> names = new System.Collections.Generic.List<QualifiedName>();
		private string resolvedKey = null;
		private string key = null;
		private AttributeSectionCollection attributes = new AttributeSectionCollection();

		public Parameter(TokenList reader) : base(reader) { }

		/// <summary>
		/// Copies the attribute sections that ParameterList parsed before this parameter, then
		/// parses the parameter itself, so the attributes are in place once the node is built.
		/// </summary>
		public Parameter(TokenList reader, AttributeSectionCollection sourceAttributes)
		{
			Initialize(reader, false);
			attributes.AddRange(sourceAttributes);
			DoParse();
		}

		protected override void DoParse()
		{
			// Only out, params, var and const are taken as a modifier; any other token is left for
			// the name.
			Tokens.TokenKind kind = Reader.PeekKind();
			if (kind == Tokens.TokenKind.Out || kind == Tokens.TokenKind.Params || kind == Tokens.TokenKind.Var || kind == Tokens.TokenKind.Const)
			{
				modifier = new KeywordNode(Reader, Reader.CurrentToken);
				Consume(modifier);
			}
			QualifiedName name = new QualifiedName(Reader, 0);
			// Without a first name the parameter reports an error and returns with names empty, so
			// its keys are empty and its signature is at most the modifier.
			if (name.ChildCount == 0) { ReportExpected(Tokens.TokenKind.Identifier, MessageSeverity.Value1); return; }
			names.Add(name);
			Add(name);
			// Further names follow after commas, as in "a, b, c: Integer", and every one is kept
			// in names and as a child; these later names are added without the empty-name check
			// above.
			while (true)
			{
				if (Reader.PeekKind() != Tokens.TokenKind.Comma)
				{
					break;
				}
				Consume(new CommaNode(Reader, Reader.CurrentToken));
				name = new QualifiedName(Reader, 0);
				names.Add(name);
				Add(name);
			}
			// The type and the default value are both optional; a parameter such as "a" with
			// neither has a null TypeSpec and HasInitializer false.
			if (Reader.PeekKind() == Tokens.TokenKind.Colon) { Consume(new ColonNode(Reader, Reader.CurrentToken)); typeSpec = new IReturnReference(Reader); Add(typeSpec); }
			if (Reader.PeekKind() == Tokens.TokenKind.Assign)
			{
				// HasInitializer is set from the "=" token itself, before the expression is
				// parsed, so it is true even if the expression that follows fails to parse.
				hasInitializer = true;
				Consume(new OperatorNode(Reader, Reader.CurrentToken));
				initializer = ParseNode.ParseExpression(Reader);
				Add(initializer);
			}
		}

		/// <summary>
		/// Writes the child nodes through GetString(false), turning each colon child into ": " so
		/// "a:Integer" comes out as "a: Integer".
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder("");
			if (this != null)
			{
				SyntaxNode node;
				System.Collections.IEnumerator enumerator = GetEnumerator();
				while (true)
				{
					if (!enumerator.MoveNext())
					{
						break;
					}
					node = (SyntaxNode)enumerator.Current;
					if (node.Token.Kind == Tokens.TokenKind.Colon) { result.Append(": "); continue; }
					result.Append(node.GetString(false));
				}
			}
			return result.ToString();
		}
		/// <summary>
		/// Gives the modifier text and a space, the names joined by ", ", then ": " and the type if
		/// written, e.g. "var b, c: String". A parameter without a type gives just the names.
		/// </summary>
		public string GetSignature()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder("");
			if (modifier != null) result.AppendFormat("{0} ", modifier.ToString());
			int index;
			int last = names.Count - 1;
			index = 0;
			if (index <= last) { last++; do { if (index > 0) result.Append(", "); result.Append(names[index].GetString(false)); index++; } while (index != last); }
			if (typeSpec != null) { result.Append(": "); result.Append(typeSpec.ToString()); }
			return result.ToString();
		}
		/// <summary>
		/// The parameter's names only, comma-separated, as an indexer shows them: "a, b".
		/// </summary>
		public string NameString()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder("");
			for (int index = 0; index < names.Count; index++) { if (index > 0) result.Append(", "); result.Append(names[index].GetString(false)); }
			return result.ToString();
		}
		/// <summary>
		/// Builds "@" + type + ":" once for each name, so "a, b: Integer" yields the type entry
		/// twice; the names themselves never enter the key. A parameter with no type gives "@:" per
		/// name.
		/// </summary>
		public string GetResolvedKey(CodeCompletion.CodeCompletionProvider provider)
		{
			if (resolvedKey == null)
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder("");
				string typeName = ""; CoreModel.TypeReference symbol;
				if (typeSpec != null)
				{
					// The provider resolves the written type; when it cannot, the written text is
					// upper-cased instead, so an unknown type still gives a key.
					symbol = provider.ResolveType(typeSpec);
					if (symbol == null) typeName = CoreModel.Helpers.ToUpperFast(typeSpec.GetString(false)); else
					{
						// A generic instance is replaced by its SelfType before its name is taken
						// for the key.
						if (symbol is CoreModel.GenericInstance) symbol = symbol.SelfType;
						typeName = CoreModel.Helpers.ToUpperFast(CoreModel.OverloadResolver.GetTypeName(symbol));
					}
				}
				int index;
				int last = names.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do { builder.Append('@'); builder.Append(typeName); builder.Append(':'); index++; } while (index != last);
				}
				resolvedKey = builder.ToString();
			}
			return resolvedKey;
		}

		public string GetKey(CodeCompletion.CodeCompletionProvider provider)
		{
			if (key == null)
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder("");
				string typeName = "";
				if (typeSpec != null) typeName = CoreModel.Helpers.ToUpperFast(typeSpec.GetString(false));
				int index;
				int last = names.Count - 1;
				index = 0;
				if (index <= last) { last++; do { builder.Append('@'); builder.Append(typeName); builder.Append(':'); index++; } while (index != last); }
				key = builder.ToString();
			}
			return key;
		}

		public AttributeSectionCollection Attributes { get => attributes; }
		public KeywordNode Modifier { get => modifier; }
		public System.Collections.Generic.List<QualifiedName> Names { get => names; }
		public IReturnReference TypeSpec { get => typeSpec; }
		public ParseNode Initializer { get => initializer; }
		public bool HasInitializer { get => hasInitializer; }
		public override MessageCode NodeType => MessageCode.Parameter;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class AttributeSectionCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Items are held in CollectionBase's untyped List and cast on read; Add is the path that
		/// inserts sections.
		/// </summary>
		private AttributeSection GetItemAt(int index) => (AttributeSection)List[index];
		private void SetItemAt(int index, AttributeSection value) => List[index] = value;

		public AttributeSectionCollection() { }

		public int Add(AttributeSection section) => List.Add(section);

		/// <summary>
		/// Appends the sections of source in order; a null source adds nothing.
		/// </summary>
		public void AddRange(AttributeSectionCollection source)
		{
			if (source != null)
			{
				AttributeSection section; System.Collections.IEnumerator enumerator = source.GetEnumerator();
				while (true)
				{
					if (!enumerator.MoveNext())
					{
						break;
					}
					section = (AttributeSection)enumerator.Current; Add(section);
				}
			}
		}

		/// <summary>
		/// Scans from the start and returns the first index whose section is == to the one given,
		/// or -1 when none is found or the collection is empty.
		/// </summary>
		public int IndexOf(AttributeSection section)
		{
			int result = -1;
			int index;
			int last = List.Count - 1;
			index = 0;
			if (index <= last) { last++; do { if (this[index] == section) return index; index++; } while (index != last); }
			return result;
		}

		public void Insert(int index, AttributeSection section) => List.Insert(index, section);

		public void Remove(AttributeSection section) => List.Remove(section);

		/// <summary>
		/// Returns the stored section that is == to the argument, or null, which is how Contains
		/// decides.
		/// </summary>
		public AttributeSection Find(AttributeSection section)
		{
			if (this != null)
			{
				AttributeSection current;
				System.Collections.IEnumerator enumerator = GetEnumerator();
				while (enumerator.MoveNext())
				{
					current = (AttributeSection)enumerator.Current;
					if (current == section)
					{
						return current;
					}
				}
			}
			return null;
		}

		public bool Contains(AttributeSection section) => !(Find(section) == null);

		public AttributeNode FindAttribute(string name)
		{
			// The name is lowered, then a second form is made by removing or adding the
			// 9-character suffix "attribute": "obsolete" also matches "obsoleteattribute", and
			// "obsoleteattribute" also matches "obsolete".
			name = CoreModel.Helpers.ToLowerFast(name); string alternateName;
			if (name.EndsWith("attribute", System.StringComparison.InvariantCulture)) alternateName = name.Substring(0, name.Length - 9); else alternateName = name + "attribute";
			string attributeName; AttributeNode result = default;
			if (this != null)
			{
				AttributeSection section; System.Collections.IEnumerator sections = GetEnumerator();
				while (true)
				{
					if (!sections.MoveNext())
					{
						break;
					}
					section = (AttributeSection)sections.Current;
					// Null sections are skipped rather than searched.
					if (section == null) continue;
					// Sections also hold bracket and comma tokens, so only AttributeNode children
					// are compared, and only those with a name (one still to be typed has none).
					foreach (object child in section)
					{
						AttributeNode attribute = child as AttributeNode;
						if (attribute == null || attribute.Name == null) continue;
						result = attribute; attributeName = result.Name.LowerText;
						// The first match in section order, then child order, is returned; with no
						// match the result is null.
						if (attributeName == name || attributeName == alternateName) return result;
					}
				}
			}
			return default;
		}

		/// <summary>The first attribute of the name (FindAttribute).</summary>
		public AttributeNode Find(string name)
		{
			return FindAttribute(name);
		}

		/// <summary>Every attribute of the name (FindAttributes), as the conditional test reads them.</summary>
		public AttributeNode[] FindAll(string name)
		{
			return FindAttributes(name);
		}

		/// <summary>Every attribute of the name (FindAttributes).</summary>
		public AttributeNode[] FindAllByName(string name)
		{
			return FindAttributes(name);
		}

		/// <summary>
		/// Uses the same lowering and suffix rule as FindAttribute but collects every match, across
		/// all sections, in order.
		/// </summary>
		public AttributeNode[] FindAttributes(string name)
		{
			name = CoreModel.Helpers.ToLowerFast(name);
			string alternateName;
			if (name.EndsWith("attribute", System.StringComparison.InvariantCulture)) alternateName = name.Substring(0, name.Length - 9); else alternateName = name + "attribute";
			string attributeName;
			System.Collections.Generic.List<AttributeNode> found = default;
			if (this != null)
			{
				AttributeSection section; System.Collections.IEnumerator sections = GetEnumerator();
				while (true)
				{
					if (!sections.MoveNext())
					{
						break;
					}
					section = (AttributeSection)sections.Current;
					if (section == null) continue;
					foreach (object child in section)
					{
						AttributeNode attribute = child as AttributeNode;
						if (attribute == null || attribute.Name == null) continue;
						attributeName = attribute.Name.LowerText;
						if (attributeName == name || attributeName == alternateName)
						{
							if (found == null) found = new System.Collections.Generic.List<AttributeNode>(); found.Add(attribute);
						}
					}
				}
			}
			// With no match this returns null rather than an empty array, so callers must check
			// for null.
			if (found == null) return null;
			return found.ToArray();
		}

		[System.Runtime.CompilerServices.IndexerName("Item")]
		public AttributeSection this[int index]
		{
			get => GetItemAt(index);
			set => SetItemAt(index, value);
		}
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public sealed class AttributeSection : SyntaxNode
	{
		protected override void DoParse()
		{
			// The opening bracket is consumed from the current token without a kind check, so the
			// caller must have positioned the reader on it.
			BracketNode openingBracket = new BracketNode(Reader, Reader.CurrentToken);
			Consume(openingBracket);
			Reader.SetCurrentNode(this);
			while (true)
			{
				// At least one attribute is always parsed, and a comma leads to another, so "[A,
				// B(1)]" gives two AttributeNode children between the brackets.
				Add(new AttributeNode(Reader));
				if (Reader.PeekKind() == Tokens.TokenKind.Comma) Consume(new CommaNode(Reader, Reader.CurrentToken));
				else break;
			}
			// The brackets are linked only when "]" is present; otherwise an error is reported and
			// the opening bracket is left without a match.
			if (Reader.PeekKind() == Tokens.TokenKind.CloseBracket) { BracketNode closingBracket = new BracketNode(Reader, Reader.CurrentToken); Consume(closingBracket); closingBracket.Matches.Add(openingBracket); openingBracket.Matches.Add(closingBracket); }
			else { ReportExpected(Tokens.TokenKind.CloseBracket, MessageSeverity.Value1); return; }
		}

		public AttributeSection() { }
		public AttributeSection(TokenList reader, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(reader, context) { }
		public AttributeSection(TokenList reader) : base(reader) { }

		public override MessageCode NodeType => MessageCode.Value109;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public sealed class AttributeNode : SyntaxNode
	{
		protected QualifiedName name; protected AttributeArguments arguments; private AttributeTarget target;
		protected override void DoParse()
		{
			// A target value of zero means no target prefix was written.
			target = 0;
			switch (Reader.PeekKind())
			{
				case Tokens.TokenKind.Value132: target = AttributeTarget.Value1; break;
				case Tokens.TokenKind.Value105: target = AttributeTarget.Value2; break;
				case Tokens.TokenKind.Value106: target = AttributeTarget.Value3; break;
				case Tokens.TokenKind.Value125: target = AttributeTarget.Value4; break;
				case Tokens.TokenKind.Value126: target = AttributeTarget.Value5; break;
			}
			// A target keyword must be followed by a colon; without one an error is reported and
			// the attribute has no name.
			if (target != 0)
			{
				Consume(new KeywordNode(Reader, Reader.CurrentToken));
				Reader.SetCurrentNode(this);
				if (Reader.PeekKind() == Tokens.TokenKind.Colon) Consume(new ColonNode(Reader, Reader.CurrentToken));
				else { ReportExpected(Tokens.TokenKind.Colon, MessageSeverity.Value1); return; }
			}
			// This keyword is recorded by adding the Flag bit to target, so it can appear on top
			// of one of the targets above, and it also needs a colon after it.
			if (Reader.PeekKind() == Tokens.TokenKind.Value178)
			{
				target |= AttributeTarget.Flag;
				Consume(new KeywordNode(Reader, Reader.CurrentToken));
				Reader.SetCurrentNode(this);
				if (Reader.PeekKind() == Tokens.TokenKind.Colon) Consume(new ColonNode(Reader, Reader.CurrentToken));
				else { ReportExpected(Tokens.TokenKind.Colon, MessageSeverity.Value1); return; }
			}
			// On a completion token the name is parsed and added as a child; otherwise an
			// identifier is required, and without one an error is reported and Name stays null,
			// which the lookups in AttributeSectionCollection skip.
			if (Reader.CurrentToken.IsCompletionToken) { name = new QualifiedName(Reader, 0); Add(name); }
			else if (Reader.PeekKind() == Tokens.TokenKind.Identifier) { name = new QualifiedName(Reader, 0); Consume(name); }
			else { ReportExpected(Tokens.TokenKind.Identifier, MessageSeverity.Value1); return; }
			// Arguments are parsed only when "(" follows the name, so an attribute without
			// parentheses has null Arguments.
			if (Reader.PeekKind() == Tokens.TokenKind.OpenParen) { arguments = new AttributeArguments(Reader); Consume(arguments); }
		}

		public AttributeNode() { }
		public AttributeNode(TokenList reader, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(reader, context) { }
		public AttributeNode(TokenList reader) : base(reader) { }

		public QualifiedName Name { get => name; }
		public AttributeArguments Arguments { get => arguments; }
		public AttributeTarget Target { get => target; set => target = value; }

		public override MessageCode NodeType => MessageCode.Attribute;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public sealed class AttributeArguments : SyntaxNode
	{
		private ArgumentCollection argumentList = new ArgumentCollection();
		protected override void DoParse()
		{
			bool done; int position; QualifiedName argumentName; ParseNode value;
			// After "(", the loop either closes at once on ")" or reads a comma-separated argument
			// list until ")" is found.
			ParenthesisNode openingParen = new ParenthesisNode(Reader, Reader.CurrentToken); Consume(openingParen); Reader.SetCurrentNode(this); done = false;
			while (true)
			{
				if (done) { break; }
				ParenthesisNode closingParen;
				if (Reader.PeekKind() == Tokens.TokenKind.CloseParen)
				{
					closingParen = new ParenthesisNode(Reader, Reader.CurrentToken); Consume(closingParen); closingParen.Matches.Add(openingParen); openingParen.Matches.Add(closingParen); done = true;
				}
				else
					while (true)
					{
						// The reader position is saved so that a name that turns out not to be
						// followed by "=" can be re-read as the start of an expression.
						position = Reader.Position; argumentName = default;
						if (Reader.CurrentToken.IsCompletionToken || Reader.PeekKind() == Tokens.TokenKind.Identifier) argumentName = new QualifiedName(Reader, 0);
						// "Name = value" makes a named Argument; otherwise the reader is moved
						// back and the whole text is parsed as an expression. For "(Size = 4, 2)"
						// the first argument is named Size and the second is positional.
						if (argumentName != null && Reader.PeekKind() == Tokens.TokenKind.Assign) { Add(argumentName); Consume(new OperatorNode(Reader, Reader.CurrentToken)); Reader.SetCurrentNode(this); value = ParseNode.ParseExpression(Reader); Add(value); argumentList.Add(new Argument(argumentName, value)); }
						else { Reader.Position = position; value = ParseNode.ParseExpression(Reader); Add(value); argumentList.Add(new Argument(value)); }
						if (Reader.PeekKind() == Tokens.TokenKind.Comma) Consume(new CommaNode(Reader, Reader.CurrentToken));
						else
						{
							// A missing ")" reports an error and returns, leaving the opening
							// parenthesis without a match but keeping the arguments parsed so far.
							if (Reader.PeekKind() == Tokens.TokenKind.CloseParen) { closingParen = new ParenthesisNode(Reader, Reader.CurrentToken); Consume(closingParen); closingParen.Matches.Add(openingParen); openingParen.Matches.Add(closingParen); }
							else { ReportExpected(Tokens.TokenKind.CloseParen, MessageSeverity.Value1); return; }
							done = true;
							break;
						}
					}
			}
		}

		public AttributeArguments() { }
		public AttributeArguments(TokenList reader, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(reader, context) { }
		public AttributeArguments(TokenList reader) : base(reader) { }

		public ArgumentCollection ArgumentList { get => argumentList; }

		/// <summary>The same as ArgumentList (the code model's elements read an attribute's arguments as Items).</summary>
		public ArgumentCollection Items { get => argumentList; }

		public override MessageCode NodeType => MessageCode.AttributeArguments;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class ArgumentCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Arguments are held in CollectionBase's untyped List and cast on read.
		/// </summary>
		private Argument GetItemAt(int index) => (Argument)List[index];
		private void SetItemAt(int index, Argument value) => List[index] = value;

		public ArgumentCollection() { }

		public int Add(Argument argument) => List.Add(argument);

		/// <summary>Adds the arguments in their order (an attribute's, as metadata gives them).</summary>
		public void AddRange(Argument[] arguments)
		{
			// A null array adds nothing; otherwise each argument is appended in array order.
			if (arguments != null) foreach (Argument argument in arguments) Add(argument);
		}

		/// <summary>
		/// Returns the first index whose argument is == to the one given, or -1 when none is found
		/// or the collection is empty.
		/// </summary>
		public int IndexOf(Argument argument)
		{
			int result = -1;
			int index;
			int last = List.Count - 1;
			index = 0;
			if (index <= last) { last++; do { if (this[index] == argument) return index; index++; } while (index != last); }
			return result;
		}

		public void Insert(int index, Argument argument) => List.Insert(index, argument);

		public void Remove(Argument argument) => List.Remove(argument);

		/// <summary>
		/// Returns the stored argument that is == to the one given, or null, which is what Contains
		/// tests.
		/// </summary>
		public Argument Find(Argument argument)
		{
			if (this != null)
			{
				Argument current;
				System.Collections.IEnumerator enumerator = GetEnumerator();
				while (enumerator.MoveNext())
				{
					current = (Argument)enumerator.Current;
					if (current == argument)
					{
						return current;
					}
				}
			}
			return null;
		}

		public bool Contains(Argument argument) => !(Find(argument) == null);

		[System.Runtime.CompilerServices.IndexerName("Item")]
		public Argument this[int index]
		{
			get => GetItemAt(index);
			set => SetItemAt(index, value);
		}
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public partial class Argument
	{
		private ParseNode value; private QualifiedName name;

		/// <summary>
		/// A named argument keeps both its name and its value; the one-argument constructor leaves
		/// Name null.
		/// </summary>
		public Argument(QualifiedName argumentName, ParseNode argumentValue)
		{
			name = argumentName; value = argumentValue;
		}
		public Argument(ParseNode argumentValue) => value = argumentValue;

		public QualifiedName Name { get => name; }
		/// <summary>The argument's value: an attribute's (value), else a parsed call's (Expression).</summary>
		public ParseNode Value { get => value ?? expression; }
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public sealed class MethodDeclaration : SyntaxNode, IMemberNode, IDescribable, RoutineNode, IMethodBody
	{
		/// <summary>
		/// The end is extended when the last child ends on a later line than the body, i.e.
		/// something follows the body inside this declaration.
		/// </summary>
		protected override bool GetExtendEnd() { bool result = default; if (body != null && GetLastChild().GetEndLine(false) > body.GetEndLine(true)) result = true; return result; }
		/// <summary>
		/// lastHiddenNode is the body once it is parsed; lastVisibleNode is the header or, for
		/// generic parameters spread over several lines, just the header's name.
		/// </summary>
		private SyntaxNode lastHiddenNode; private SyntaxNode lastVisibleNode;
		private MethodHeaderNode header;
		private DeclarationList body;
		private EnsureBlock ensureSection;
		private RequireBlock requireSection;
		private System.Collections.Generic.List<VariableSection> variables = new System.Collections.Generic.List<VariableSection>();
		private System.Collections.Generic.List<Clause> clauses = new System.Collections.Generic.List<Clause>();
		private System.Collections.Generic.List<MethodDeclaration> nestedMethods = new System.Collections.Generic.List<MethodDeclaration>();

		public MethodDeclaration(TokenList reader) : base(reader) { }

		/// <summary>
		/// The prefix node, when given, becomes the first child before the header is parsed. The
		/// header only exists after DoParse, which is why IsClassMember is set last.
		/// </summary>
		public MethodDeclaration(TokenList reader, SyntaxNode prefix)
		{
			Initialize(reader, false);
			if (prefix != null) Add(prefix);
			DoParse();
			if (prefix != null) header.IsClassMember = true;
		}

		protected override void DoParse()
		{
			header = new MethodHeaderNode(Reader);
			Add(header);
			// Only when the generic parameter list opens on one line and closes on another is the
			// name used as the last visible node; otherwise it is the whole header.
			if (header.GenericParams != null && header.GenericParams.ClosingToken != null && header.GenericParams.GetStartPoint().Line != ((TokenNode)header.GenericParams.ClosingToken).GetStartPoint().Line) lastVisibleNode = header.Name; else lastVisibleNode = header;
			// A header followed by either of these two keywords is a declaration with no body: the
			// keyword and its semicolon are consumed and parsing stops, leaving Body null.
			if (Reader.PeekKind() == Tokens.TokenKind.Value88) { Consume(new KeywordNode(Reader, Reader.CurrentToken)); if (Reader.PeekKind() == Tokens.TokenKind.Semicolon) Consume(new SemicolonNode(Reader, Reader.CurrentToken)); else ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1); return; }
			if (Reader.PeekKind() == Tokens.TokenKind.Value124) { Consume(new KeywordNode(Reader, Reader.CurrentToken)); if (Reader.PeekKind() == Tokens.TokenKind.Semicolon) Consume(new SemicolonNode(Reader, Reader.CurrentToken)); else ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1); return; }
			// Nested routines, var sections and const clauses may come in any order and any
			// number; the loop repeats until the next token starts none of them.
			bool found; do
			{
				found = false; Tokens.TokenKind kind = Reader.PeekKind();
				if (kind == Tokens.TokenKind.Function || kind == Tokens.TokenKind.Procedure || kind == Tokens.TokenKind.Method) { MethodDeclaration nestedMethod = new MethodDeclaration(Reader); Consume(nestedMethod); nestedMethods.Add(nestedMethod); found = true; }
				else if (Reader.PeekKind() == Tokens.TokenKind.Var) { VariableSection variable = new VariableSection(Reader); Consume(variable); variables.Add(variable); found = true; }
				else if (Reader.PeekKind() == Tokens.TokenKind.Const) { Clause clause = new Clause(Reader); Consume(clause); clauses.Add(clause); found = true; }
			}
			while (found);
			// Require, then Ensure, are each optional, and only in that order before the body.
			if (Reader.PeekKind() == Tokens.TokenKind.Require) requireSection = Consume(new RequireBlock(Reader)) as RequireBlock;
			if (Reader.PeekKind() == Tokens.TokenKind.Ensure) ensureSection = Consume(new EnsureBlock(Reader)) as EnsureBlock;
			// A body is required after the declarations; without Begin an error is reported and
			// Body and LastHiddenNode stay null.
			if (Reader.PeekKind() == Tokens.TokenKind.Begin) { body = new DeclarationList(Reader, this); Add(body); lastHiddenNode = body; }
			else ReportExpected(Tokens.TokenKind.Begin, MessageSeverity.Value1);
		}
		/// <summary>
		/// Always false for this node type.
		/// </summary>
		public bool HandlesToken(Tokens.TokenKind kind) => false;
		/// <summary>
		/// A routine declared inside another takes no modifier list; the directive written after
		/// its header (a keyword child of the declaration) is what this answers for.
		/// </summary>
		public bool HasModifier(Tokens.TokenKind kind)
		{
			// Only direct keyword children are checked, such as the keyword consumed before a
			// bodiless declaration's semicolon; keywords inside the header are not seen.
			for (int index = 0; index < ChildCount; index++)
				if (this[index] is KeywordNode keyword && keyword.Token != null && keyword.Token.Kind == kind) return true;
			return false;
		}
		/// <summary>
		/// A named header gives its name; an unnamed one gives a fixed word by its kind, or
		/// "&lt;unknown method type&gt;".
		/// </summary>
		public string GetName()
		{
			string result;
			if (header.Name != null) result = header.Name.GetString(false);
			else switch (header.Kind)
				{
					case MethodKind.Value1: result = "constructor"; break;
					case MethodKind.Value2: result = "finalizer"; break;
					default: result = "<unknown method type>"; break;
				}
			return result;
		}

		public Operator GetOperator() => Operator.Value72;

		/// <summary>
		/// The header's format string receives an empty string when there is no name, or the name
		/// with a leading space, so the name sits one space after the text before it.
		/// </summary>
		public string GetDisplayText()
		{
			if (header.Name == null)
			{
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, header.GetHeaderFormat(), "");
			}
			else
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, header.GetHeaderFormat(), " " + header.Name.GetString(false));
		}

		public string GetDescription() => GetDisplayText();

		public MethodHeaderNode Header { get => header; }
		/// <summary>The method's signature: its header (Header), whose Parameters the local scope lists.</summary>
		public MethodHeaderNode Signature { get => header; }
		public DeclarationList Body { get => body; }
		public EnsureBlock EnsureSection { get => ensureSection; set => ensureSection = value; }
		public RequireBlock RequireSection { get => requireSection; }
		public System.Collections.Generic.List<VariableSection> Variables { get => variables; }
		public System.Collections.Generic.List<Clause> Clauses { get => clauses; }
		/// <summary>The var sections (as Variables).</summary>
		public System.Collections.Generic.List<VariableSection> VarSections { get => variables; }
		/// <summary>The const clauses (as Clauses).</summary>
		public System.Collections.Generic.List<Clause> ConstSections { get => clauses; }
		public System.Collections.Generic.List<MethodDeclaration> NestedMethods { get => nestedMethods; }
		public override MessageCode NodeType => MessageCode.Value158;
		public override SyntaxNode LastHiddenNode { get => lastHiddenNode; }
		public override SyntaxNode LastVisibleNode { get => lastVisibleNode; }
	}
}
