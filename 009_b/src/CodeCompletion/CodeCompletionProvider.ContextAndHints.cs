/*
 * Works out where a syntax node sits in a parsed document and answers editor queries from that
 * place: parameter hints for a call or attribute, the symbol or qualified name at a node, delegate
 * signatures and compatible methods, and whether a type implements an interface member. GetContext
 * is the base step: it moves the starting node to the node that carries meaning, then walks up
 * through every parent, chaining them from innermost to outermost and noting the enclosing
 * declaration, type and routine to settle Scope and Member. GetParameterHints and GetSymbolAt
 * build on that chain, moving CurrentLink outward before they resolve expression types. Most
 * lookups hold the provider lock through EnterLock and ExitLock in try/finally. The
 * recent-selection lists have their own monitor on the shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Win32;

namespace CodeCompletion
{
	public partial class CodeCompletionProvider : CoreModel.OverloadResolver
	{
		/// <summary>
		/// Builds a SymbolContext for node under the provider lock. It throws
		/// InvalidContextException when the document is null or when the outermost ancestor reached
		/// is not of kind Value115. Unless ignoreInvalid is set, nodes of kind Value117, string
		/// literals and char literals throw CompletionUnavailableException. skipToParent allows
		/// moving from an only child to its parent and past a qualified name.
		/// </summary>
		public SymbolContext GetContext(ParseTree.CodeDocument document, ParseTree.SyntaxNode node, bool ignoreInvalid, [DefaultParameterValue(true)] bool skipToParent)
		{
			SymbolContext context = new SymbolContext();
			// GetParameterHints, GetSymbolAt and GetQualifiedNameAt call this method while they
			// already hold the lock, so EnterLock has to let the same caller enter again.
			EnterLock();
			SymbolContext result;
			try
			{
				context.Document = document;
				if (context.Document == null)
				{
					throw new Parsing.InvalidContextException("Invalid context");
				}
				context.OriginalNode = node;
				if (!ignoreInvalid && node.NodeType == ParseTree.MessageCode.Value117)
				{
					throw new Parsing.CompletionUnavailableException("");
				}
				if (!ignoreInvalid && node.NodeType == ParseTree.MessageCode.StringLiteral)
				{
					throw new Parsing.CompletionUnavailableException("");
				}
				if (!ignoreInvalid && node.NodeType == ParseTree.MessageCode.CharLiteral)
				{
					throw new Parsing.CompletionUnavailableException("");
				}
				// An only child that is not an open parenthesis, identifier, argument separator or
				// qualified name is replaced by its parent, so the context starts at the construct
				// that encloses it.
				if (node.Parent != null && node.Parent.ChildCount == 1 && skipToParent)
				{
					ParseTree.MessageCode kind = node.NodeType;
					if (!(kind == ParseTree.MessageCode.OpenParenthesis || kind == ParseTree.MessageCode.Identifier || kind == ParseTree.MessageCode.ArgumentSeparator || kind == ParseTree.MessageCode.QualifiedName))
					{
						node = node.Parent;
					}
				}
				if (node != null && node.NodeType == ParseTree.MessageCode.MemberAccess)
				{
					// For a member access, an identifier token moves past the access node, and
					// also past a keyword container above it. Any other token moves only to the
					// parent.
					if (node.Token.Kind == Tokens.TokenKind.Identifier)
					{
						node = SkipNode(node);
						if (node.IsKeywordContainer)
						{
							node = SkipNode(node);
						}
					}
					else
					{
						node = node.Parent;
					}
					// When the node reached is Value129 with a Value129 parent, one more skip
					// lifts it past the inner one.
					if (node.NodeType == ParseTree.MessageCode.Value129 && node.Parent.NodeType == ParseTree.MessageCode.Value129)
					{
						node = SkipNode(node);
					}
				}
				else if (node.NodeType == ParseTree.MessageCode.QualifiedName && skipToParent)
				{
					node = SkipNode(node);
				}
				else if (node.NodeType == ParseTree.MessageCode.Value137
					|| node.NodeType == ParseTree.MessageCode.GenericName
					|| (node.NodeType == ParseTree.MessageCode.Identifier && node.Token.Kind >= Tokens.TokenKind.And)
					|| node.NodeType == ParseTree.MessageCode.Value157)
				{
					// Value137 and Value157 nodes, generic names, and identifiers whose token kind
					// is ordered at or after And are all skipped, and a keyword container reached
					// this way is skipped as well. This relies on the order of the TokenKind
					// values.
					node = SkipNode(node);
					if (node != null && node.IsKeywordContainer)
					{
						node = SkipNode(node);
					}
				}
				else if (!node.IsCodeNode)
				{
					// A hidden node (whitespace, a comment) before an expression of its parent (after
					// "result := ") stands in that expression's place; else the parent is the context.
					ParseTree.SyntaxNode next = node.NextSibling(true);
					node = next != null && next.NodeType == ParseTree.MessageCode.Value129 ? next : SkipNode(node);
				}
				// ContextNode holds the adjusted node, while OriginalNode keeps the node passed
				// in. SetHintTarget and UpdateOverloads compare positions against OriginalNode.
				context.ContextNode = node;
				ChainLink previous = null;
				ParseTree.NamedSymbol namedSymbol = null;
				ParseTree.RoutineNode routine = null;
				// Walks from the context node to the root and appends one ChainLink per node, so
				// FirstLink is the innermost link and LastLink the outermost. Each match
				// overwrites the value found before it, so the outermost declaration, routine and
				// Value145/Value138 marker seen are the ones that remain.
				while (node != null)
				{
					switch (node.NodeType)
					{
						case ParseTree.MessageCode.Value165:
						{
							context.Declaration = (ParseTree.IndexerDeclaration)node;
							break;
						}
						case ParseTree.MessageCode.Value166:
						case ParseTree.MessageCode.Value168:
						case ParseTree.MessageCode.Value112:
						case ParseTree.MessageCode.RecordDeclaration:
						case ParseTree.MessageCode.InterfaceDeclaration:
						case ParseTree.MessageCode.EnumDeclaration:
						case ParseTree.MessageCode.DelegateDeclaration:
						case ParseTree.MessageCode.ModuleDeclaration:
						{
							namedSymbol = node as ParseTree.NamedSymbol;
							break;
						}
						case ParseTree.MessageCode.Value145:
						{
							context.InImplementation = false;
							break;
						}
						case ParseTree.MessageCode.Value138:
						{
							context.InImplementation = true;
							break;
						}
						case ParseTree.MessageCode.Value158:
						{
							routine = (ParseTree.MethodDeclaration)node;
							break;
						}
						case ParseTree.MessageCode.ConstructorDeclaration:
						{
							routine = (ParseTree.RoutineNode)node;
							break;
						}
					}
					// Each new link refers back to the link below it and is then made that link's
					// Next, so the chain can be walked outward from FirstLink.
					ChainLink link = new ChainLink(node, previous, null);
					if (context.FirstLink == null)
					{
						context.FirstLink = link;
					}
					if (previous != null)
					{
						previous.Next = link;
					}
					previous = link;
					node = node.Parent;
				}
				context.LastLink = previous;
				// The scope is the first UnitType among the document's items whose Declarations
				// contain the found declaration. When none matches, Scope is left unset here.
				if (namedSymbol != null)
				{
					for (int i = 0; i < context.Document.Items.Count; i++)
					{
						UnitType unit = context.Document.Items[i] as UnitType;
						if (unit != null && unit.Declarations.Contains(namedSymbol))
						{
							context.Scope = unit;
							break;
						}
					}
				}
				if (routine != null)
				{
					// A method found outside any type declaration takes its scope from the class
					// name in its header. A name with a prefix is looked up by its full name;
					// otherwise only methods of kind Value1 or Value2 look up the plain name. Both
					// lookups pass the name through ToUpperFast.
					if (namedSymbol == null && routine is ParseTree.MethodDeclaration)
					{
						ParseTree.TypeNameNode className = routine.Header.ClassName;
						string prefix = className != null ? className.Prefix : null;
						int prefixLength = prefix != null ? prefix.Length : 0;
						if (prefixLength != 0)
						{
							ParseTree.TypeNameNode typeName = (routine as ParseTree.MethodDeclaration).Header.ClassName;
							string fullName = typeName != null ? typeName.GetFullName() : null;
							if (fullName != null)
							{
								context.Scope = FindType((CoreModel.MethodSymbol)null, (CoreModel.TypeReference)null, context.Document, CoreModel.Helpers.ToUpperFast(fullName)) as UnitType;
							}
						}
						else
						{
							ParseTree.MethodKind kind = routine.Header.Kind;
							if ((kind == ParseTree.MethodKind.Value1 || kind == ParseTree.MethodKind.Value2) && className != null)
							{
								context.Scope = FindType((CoreModel.MethodSymbol)null, (CoreModel.TypeReference)null, context.Document, CoreModel.Helpers.ToUpperFast((routine as ParseTree.MethodDeclaration).Header.ClassName.GetName())) as UnitType;
							}
						}
					}
					if (context.Scope is UnitType)
					{
						// With a UnitType scope, the member is whatever that unit's FindMember
						// returns for the routine.
						context.Member = (context.Scope as UnitType).FindMember(routine, true) as ICodeElement;
					}
					// When no member was found but the header names a class, an
					// ImplementationMember stands in for the routine. Its owner is the scope or,
					// when there is none, the unit GetOrAddUnit returns for the document's file
					// name, and that unit then becomes the scope as well.
					if (context.Member == null && routine.Header.ClassName != null)
					{
						CoreModel.TypeReference owner;
						if (context.Scope != null)
						{
							owner = context.Scope;
						}
						else
						{
							owner = GetOrAddUnit(context.Document.FileName, true);
						}
						context.Member = new ImplementationMember(routine as ParseTree.MethodDeclaration, owner, context.Document, this);
						if (context.Scope == null)
						{
							context.Scope = GetOrAddUnit(context.Document.FileName, true);
						}
					}
				}
				// previous is the outermost link here. No chain at all, or a chain that does not
				// end at a Value115 node, is rejected.
				if (previous == null || previous.Node.NodeType != ParseTree.MessageCode.Value115)
				{
					throw new Parsing.InvalidContextException("Invalid context");
				}
				result = context;
			}
			finally
			{
				// ExitLock runs on every path, including the exceptions thrown above, which keeps
				// the lock count balanced for callers that hold the lock themselves.
				ExitLock();
			}
			return result;
		}
		/// <summary>
		/// Collects overload hints for the call or attribute around position. The GetContext
		/// overload taking a position runs with ignoreInvalid set, so literals do not stop it.
		/// FindCallLink picks the link whose node is resolved at the end.
		/// </summary>
		public ParseTree.CustomAttributeCollection GetParameterHints(ParseTree.CodeDocument document, ParseTree.SourcePosition position)
		{
			EnterLock();
			ParseTree.CustomAttributeCollection result;
			try
			{
				SymbolContext context = GetContext(document, position, true, true);
				ChainLink callLink;
				FindCallLink(context, out callLink);
				// Starts from the innermost link. From an open parenthesis or argument separator,
				// it steps onto a method call, new expression or inherited call directly above it.
				context.CurrentLink = context.FirstLink;
				ParseTree.MessageCode kind = context.CurrentLink.NodeType;
				if (kind == ParseTree.MessageCode.OpenParenthesis || kind == ParseTree.MessageCode.ArgumentSeparator)
				{
					kind = context.CurrentLink.Next.NodeType;
					if (kind == ParseTree.MessageCode.MethodCall || kind == ParseTree.MessageCode.NewExpression || kind == ParseTree.MessageCode.InheritedCall)
					{
						context.CurrentLink = context.CurrentLink.Next;
					}
				}
				// Climbs until the next link is attribute arguments, the current link is a
				// Value129 node, or the chain runs out.
				while (context.CurrentLink != null && context.CurrentLink.Next != null)
				{
					if (context.CurrentLink.Next.NodeType == ParseTree.MessageCode.AttributeArguments)
					{
						break;
					}
					if (context.CurrentLink.NodeType == ParseTree.MessageCode.Value129)
					{
						break;
					}
					context.CurrentLink = context.CurrentLink.Next;
				}
				// A collection is in place before ResolveContext so that resolving locals can
				// record into it. It is replaced again before the hints are collected.
				context.ParameterHints = new ParseTree.CustomAttributeCollection();
				ResolveContext(context);
				// The attribute branch reads the link two above the current one as the attribute
				// node. An attribute whose type resolves returns its constructor hints straight
				// away. A missing attribute node or unknown type falls through to the call
				// resolution below.
				if (context.CurrentLink.Next != null && context.CurrentLink.Next.NodeType == ParseTree.MessageCode.AttributeArguments)
				{
					// The attribute type is looked up first by its written name and then with
					// ATTRIBUTE appended, which lets a short attribute name resolve. The return
					// inside the try still runs ExitLock through the finally.
					ParseTree.AttributeNode attribute = context.CurrentLink.Next.Next.Node as ParseTree.AttributeNode;
					context.ParameterHints = new ParseTree.CustomAttributeCollection();
					if (attribute != null)
					{
						CoreModel.TypeReference attributeType = FindType((CoreModel.MethodSymbol)context.Member, context.Scope, context.Document, CoreModel.Helpers.ToUpperFast(attribute.Name.GetString(false)));
						if (attributeType == null)
						{
							attributeType = FindType((CoreModel.MethodSymbol)context.Member, context.Scope, context.Document, CoreModel.Helpers.ToUpperFast(attribute.Name.GetString(false)) + "ATTRIBUTE");
						}
						if (attributeType != null)
						{
							CoreModel.MethodList constructors = new CoreModel.MethodList();
							// Only the constructors the current scope can reach, according to
							// GetAccessLevel for the attribute type, are offered as overloads.
							attributeType.GetConstructors(SymbolContext.GetAccessLevel(context.Scope, context.Document, attributeType), constructors);
							AddOverloadHints(attributeType, context, null, null, context.CurrentLink.Next.Node, constructors, false);
							return context.ParameterHints;
						}
					}
				}
				else
				{
					bool isCall;
					if (context.CurrentLink.Next != null)
					{
						kind = context.CurrentLink.Next.NodeType;
						isCall = kind == ParseTree.MessageCode.MethodCall || kind == ParseTree.MessageCode.NewExpression || kind == ParseTree.MessageCode.InheritedCall;
					}
					else
					{
						isCall = false;
					}
					// When the next link is a call, it moves onto that link and keeps climbing to
					// the first Value129 link or the end of the chain.
					if (isCall)
					{
						context.CurrentLink = context.CurrentLink.Next;
						while (context.CurrentLink != null && context.CurrentLink.Next != null)
						{
							if (context.CurrentLink.NodeType == ParseTree.MessageCode.Value129)
							{
								break;
							}
							context.CurrentLink = context.CurrentLink.Next;
						}
					}
				}
				// The locals resolved above may have collected this call's hints already (a var,
				// for or with statement's value holding the call): they are collected once, here.
				context.ParameterHints = new ParseTree.CustomAttributeCollection();
				ResolveExpressionType(context, callLink.Node as ParseTree.ParseNode);
				result = context.ParameterHints;
			}
			finally
			{
				ExitLock();
			}
			return result;
		}
		/// <summary>
		/// Makes target the node the hint collection refers to, provided the original node starts
		/// at or after the start of startNode, or of target when startNode is null. An empty target
		/// whose end the original node reaches or passes is refused. For example, with a childless
		/// target spanning 10 to 12, an original node at 11 to 12 is refused and one at 10 to 11 is
		/// accepted. On success the hints are cleared and start at the target's start. false means
		/// nothing changed.
		/// </summary>
		public bool SetHintTarget(SymbolContext context, [DefaultParameterValue(null)] ParseTree.SyntaxNode startNode, [DefaultParameterValue(null)] IList<CoreModel.TypeReference> types, ParseTree.SyntaxNode target)
		{
			bool result = false;
			if (context.ParameterHints == null) return result;
			if (target == null) return result;
			bool isEmpty = target.Children.Count == 0;
			if (startNode != null)
			{
				if (context.OriginalNode.GetEndPoint(true) < startNode.GetStartPoint()) return result;
				if (context.OriginalNode.GetStartPoint() < startNode.GetStartPoint()) return result;
				if (context.OriginalNode.GetEndPoint(true) >= target.GetEndPoint(true) && isEmpty) return result;
			}
			else
			{
				if (context.OriginalNode.GetEndPoint(true) < target.GetStartPoint()) return result;
				if (context.OriginalNode.GetStartPoint() < target.GetStartPoint()) return result;
				if (isEmpty && context.OriginalNode.GetEndPoint(true) >= target.GetEndPoint(true)) return result;
			}
			context.ParameterHints.TargetNode = target;
			context.ParameterHints.Clear();
			if (target != null) context.ParameterHints.StartPoint = target.GetStartPoint(); else context.ParameterHints.StartPoint = context.ContextNode.GetStartPoint();
			return true;
		}
		/// <summary>
		/// Formats the first INVOKE method the delegate type exposes at the access level the scope
		/// has. It returns null when there is none. The method name is passed upper-cased, like the
		/// ToUpperFast names used elsewhere here.
		/// </summary>
		public string GetDelegateSignature(SymbolContext context, CoreModel.TypeReference delegateType)
		{
			CoreModel.MethodList methods = new CoreModel.MethodList();
			delegateType.GetMethods(SymbolContext.GetAccessLevel(context.Scope, context.Document, delegateType), "INVOKE", methods);
			if (methods.Count == 0) return null;
			return FormatSignature(context, delegateType, methods.GetMember(0), false);
		}
		/// <summary>
		/// Keeps a most-recently-used list of chosen completion names for each scope string, newest
		/// first and at most ten long. Keywords, snippets and templates are not recorded, and
		/// nothing is recorded without a scope string or item.
		/// </summary>
		public void RecordSelection(BranoMex.Prirara.CodeModel.IDEListItemCollection items, ParseTree.CompletionItem item)
		{
			if (items.ScopeString == (string)null || item == null) return;
			RecentItems recent;
			ParseTree.Operator kind = item.Kind;
			if (kind == ParseTree.Operator.Keyword || kind == ParseTree.Operator.Snippet || kind == ParseTree.Operator.Template) return;
			Dictionary<string, RecentItems> dictionary = recentItems;
			// GetRecentSelection locks the same dictionary object, so reads and updates of the
			// lists do not overlap.
			System.Threading.Monitor.Enter(dictionary);
			try
			{
				if (!recentItems.TryGetValue(items.ScopeString, out recent))
				{
					recent = new RecentItems();
					recentItems.Add(items.ScopeString, recent);
				}
				int index = recent.IndexOf(item.Name);
				// LastUsed is refreshed on every recorded selection, including one already at the
				// front, which keeps the scope from expiring.
				recent.LastUsed = DateTime.Now;
				// A new name goes to the front and the list is cut to ten: with ten names, the
				// insert makes eleven and index 10, the oldest, is removed. A known name that is
				// not first moves to the front, and one already first stays where it is.
				if (index == -1)
				{
					recent.Insert(0, item.Name);
					while (recent.Count > 10)
					{
						recent.RemoveAt(10);
					}
				}
				else if (index != 0)
				{
					recent.RemoveAt(index);
					recent.Insert(0, item.Name);
				}
				// The first call only starts the cleanup clock. Once more than fifteen minutes
				// have passed since the last cleanup, the next call drops every scope whose list
				// was last used over fifteen minutes ago. Keys are collected first because the
				// dictionary cannot be changed while it is enumerated.
				if (lastRecentCleanup == default(DateTime)) lastRecentCleanup = DateTime.Now; else
				{
					if ((DateTime.Now - lastRecentCleanup).TotalMinutes > 15)
					{
						List<string> expired = new List<string>();
						foreach (KeyValuePair<string, RecentItems> entry in recentItems)
						{
							if ((DateTime.Now - entry.Value.LastUsed).TotalMinutes > 15)
							{
								expired.Add(entry.Key);
							}
						}
						for (int i = expired.Count - 1; i >= 0; i--)
						{
							recentItems.Remove(expired[i]);
						}
						lastRecentCleanup = DateTime.Now;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(dictionary);
			}
		}
		/// <summary>
		/// Returns the newest recorded name in the items' scope that starts with prefix, ignoring
		/// case. It returns null when there is no scope string, no list or no match.
		/// </summary>
		public string GetRecentSelection(BranoMex.Prirara.CodeModel.IDEListItemCollection items, string prefix)
		{
			string result = null;
			if (items.ScopeString == (string)null) return result;
			RecentItems recent;
			Dictionary<string, RecentItems> dictionary = recentItems;
			System.Threading.Monitor.Enter(dictionary);
			try
			{
				if (recentItems.TryGetValue(items.ScopeString, out recent))
				{
					for (int i = 0; i < recent.Count; i++)
					{
						if (recent[i].StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
						{
							result = recent[i];
							break;
						}
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(dictionary);
			}
			return result;
		}
		/// <summary>
		/// Defaults to the directory of the assembly that defines string. If the machine-wide Mono
		/// registry key names a default runtime whose subkey has a FrameworkAssemblyDirectory value
		/// D, the result is D combined with mono and then 2.0. Any exception while reading the
		/// registry is swallowed and leaves the default.
		/// </summary>
		public static string GetMonoFrameworkDirectory()
		{
			string r;
			string text = Path.GetDirectoryName(typeof(string).Assembly.Location);
			try
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Novell\\Mono", false);
				try
				{
					if (registryKey != null)
					{
						r = (string)registryKey.GetValue("DefaultCLR");
						if (!string.IsNullOrEmpty(r))
						{
							// A missing runtime subkey leads into the catch below, so the result
							// keeps whatever text held before.
							RegistryKey registryKey2 = registryKey.OpenSubKey(r);
							try
							{
								r = (string)registryKey2.GetValue("FrameworkAssemblyDirectory");
								if (!string.IsNullOrEmpty(r))
								{
									text = Path.Combine(Path.Combine(r, "mono"), "2.0");
								}
							}
							finally
							{
								if (registryKey2 != null) ((IDisposable)registryKey2).Dispose();
							}
						}
					}
				}
				finally
				{
					if (registryKey != null) ((IDisposable)registryKey).Dispose();
				}
			}
			catch
			{
			}
			return text;
		}
		/// <summary>
		/// Takes the same registry path as GetMonoFrameworkDirectory but returns the framework
		/// directory combined with mono only. It returns an empty string when a key or value is
		/// missing or reading fails.
		/// </summary>
		public static string GetMonoRootDirectory()
		{
			string r;
			string text = "";
			try
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Novell\\Mono", false);
				try
				{
					if (registryKey != null)
					{
						r = (string)registryKey.GetValue("DefaultCLR");
						if (!string.IsNullOrEmpty(r))
						{
							RegistryKey registryKey2 = registryKey.OpenSubKey(r);
							try
							{
								r = (string)registryKey2.GetValue("FrameworkAssemblyDirectory");
								if (!string.IsNullOrEmpty(r))
								{
									text = Path.Combine(r, "mono");
								}
							}
							finally
							{
								if (registryKey2 != null) ((IDisposable)registryKey2).Dispose();
							}
						}
					}
				}
				finally
				{
					if (registryKey != null) ((IDisposable)registryKey).Dispose();
				}
			}
			catch
			{
			}
			return text;
		}
		/// <summary>
		/// Re-adds the compilation unit carried by the event for the sending document. sender must
		/// be a CodeDocument or the cast throws.
		/// </summary>
		public void RefreshFromEvent(object sender, ParseTree.CompilationUnitEventArgs e) => AddDocument((ParseTree.CodeDocument)sender, e.CompilationUnit, true);
		/// <summary>
		/// Finds the symbol a node refers to. GetContext runs with ignoreInvalid and skipToParent
		/// off, so literals throw CompletionUnavailableException and qualified names are not
		/// skipped. A type reference resolves directly through FindType. Otherwise the enclosing
		/// expression is climbed to its outermost operand and resolved, and null is returned when
		/// the node is not inside such an expression.
		/// </summary>
		public CoreModel.Symbol GetSymbolAt(ParseTree.CodeDocument document, ParseTree.SyntaxNode node)
		{
			CoreModel.Symbol result = null;
			EnterLock();
			try
			{
				SymbolContext context = GetContext(document, node, false, false);
				node = context.ContextNode;
				ParseTree.SyntaxNode current;
				ParseTree.MessageCode kind;
				bool inReference;
				// A code node whose parent is Value137, a new expression or Value180 is treated as
				// a reference. If the node above that parent, one level higher when the parent is
				// a new expression, is Value173, that Value173 node is resolved as a type.
				if (node.IsCodeNode)
				{
					kind = node.Parent.NodeType;
					inReference = kind == ParseTree.MessageCode.Value137 || kind == ParseTree.MessageCode.NewExpression || kind == ParseTree.MessageCode.Value180;
				}
				else inReference = false;
				if (inReference)
				{
					ParseTree.SyntaxNode parent = node.Parent;
					if (parent.NodeType == ParseTree.MessageCode.NewExpression)
					{
						parent = parent.Parent;
					}
					if (parent.Parent.NodeType == ParseTree.MessageCode.Value173)
					{
						return FindType((CoreModel.MethodSymbol)context.Member, context.Scope, context.Document, (ParseTree.IReturnReference)parent.Parent);
					}
				}
				if (node is ParseTree.IReturnReference)
				{
					return FindType((CoreModel.MethodSymbol)context.Member, context.Scope, context.Document, (ParseTree.IReturnReference)node);
				}
				// Locals and scope are resolved before the climb, so that ResolveExpressionType
				// below can see them.
				ResolveContext(context);
				context.CurrentLink = context.FirstLink;
				current = context.CurrentLink.Node;
				// Climbs to the first Value173 or Value129 ancestor. Meeting a Value169, Value145,
				// Value138 or Value112 node first, or reaching the root, returns null.
				while (current != null)
				{
					kind = current.NodeType;
					if (kind == ParseTree.MessageCode.Value173 || kind == ParseTree.MessageCode.Value129)
					{
						break;
					}
					if (kind == ParseTree.MessageCode.Value169 || kind == ParseTree.MessageCode.Value145 || kind == ParseTree.MessageCode.Value138 || kind == ParseTree.MessageCode.Value112)
					{
						return result;
					}
					current = current.Parent;
				}
				if (current == null)
				{
					return result;
				}
				// Keeps stepping up while the parent is one of the listed access, cast,
				// parenthesis, operator or Value kinds. The outermost such node is the one
				// resolved, and ResolvedSymbol is read from the context afterwards.
				bool climbing = true;
				while (climbing && current.Parent != null)
				{
					switch (current.Parent.NodeType)
					{
						case ParseTree.MessageCode.Value104:
						case ParseTree.MessageCode.Value105:
						case ParseTree.MessageCode.Value106:
						case ParseTree.MessageCode.Value108:
						case ParseTree.MessageCode.Value183:
						case ParseTree.MessageCode.Value184:
						case ParseTree.MessageCode.Value186:
						case ParseTree.MessageCode.Value187:
						case ParseTree.MessageCode.Value188:
						case ParseTree.MessageCode.Value189:
						case ParseTree.MessageCode.Value190:
						case ParseTree.MessageCode.Value191:
						case ParseTree.MessageCode.ArrayAccess:
						case ParseTree.MessageCode.TypeCast:
						case ParseTree.MessageCode.ParenthesizedExpression:
						case ParseTree.MessageCode.Value129:
						case ParseTree.MessageCode.UnaryExpression:
						case ParseTree.MessageCode.BinaryExpression:
						case ParseTree.MessageCode.ConditionalExpression:
						case ParseTree.MessageCode.Value180:
						{
							current = current.Parent;
							break;
						}
						default:
						{
							climbing = false;
							break;
						}
					}
				}
				// Only a ParseNode can be passed to ResolveExpressionType; any other node gives
				// null.
				if (!(current is ParseTree.ParseNode))
				{
					return result;
				}
				ResolveExpressionType(context, current as ParseTree.ParseNode);
				result = context.ResolvedSymbol;
			}
			finally
			{
				ExitLock();
			}
			return result;
		}
		public string BuildSignatureKey(CoreModel.MethodSymbol signature)
		{
			EnterLock();
			try
			{
				StringBuilder key = new StringBuilder();
				for (int i = 0; i < signature.ParameterCount; i++)
				{
					CoreModel.ParameterSymbol parameter = signature.GetParameter(i);
					CoreModel.ParameterMode modifier = parameter.Modifier;
					if (modifier == CoreModel.ParameterMode.Out)
					{
						key.Append('@');
					}
					else
					{
						if (modifier == CoreModel.ParameterMode.Var)
						{
							key.Append('#');
						}
					}
					CoreModel.TypeReference parameterType = parameter.Type;
					string typeName;
					if (parameterType != null)
					{
						typeName = parameterType.Name;
					}
					else
					{
						typeName = null;
					}
					key.Append(typeName);
					key.Append('|');
				}
				key.Append('$');
				CoreModel.TypeReference resultType = signature.Result.Type;
				string resultName;
				if (resultType != null)
				{
					resultName = resultType.Name;
				}
				else
				{
					resultName = null;
				}
				key.Append(resultName);
				return key.ToString();
			}
			finally
			{
				ExitLock();
			}
		}
		/// <summary>
		/// Searches type and then each ancestor for an implementation of the interface member. It
		/// first checks whatever GetInterfaceImpl reports. Failing that, it checks methods with the
		/// member's key, from last to first, for a matching signature and the same static flag. It
		/// returns false for a null type or when no ancestor matches.
		/// </summary>
		public bool IsImplemented(CoreModel.TypeReference context, CoreModel.TypeReference type, CoreModel.TypeReference interfaceType, CoreModel.MethodSymbol member, CoreModel.TypeFindMethodsMask access, bool searchAll)
		{
			EnterLock();
			try
			{
				if (type == null) return false;
				string key = member.Key;
				CoreModel.MethodSymbol implementation = type.GetInterfaceImpl(interfaceType, type, member);
				if (implementation != null)
				{
					// A reported implementation counts when it is hidden or when interfaceType is
					// an interface.
					if (!implementation.IsHidden && !interfaceType.IsInterface) return false;
					return true;
				}
				CoreModel.MethodList methods = new CoreModel.MethodList();
				type.GetMethods(access, key, methods);
				for (int i = methods.Count - 1; i >= 0; i--)
				{
					implementation = methods.GetMember(i);
					if (CoreModel.SymbolHelper.SignaturesMatch(this, context, implementation, member, true, false) && implementation.IsStatic == member.IsStatic)
					{
						// A matching method counts unless it is not hidden and the type being
						// searched is external.
						if (!implementation.IsHidden && type.IsExternal) return false;
						return true;
					}
				}
				if (type.ParentType != null)
				{
					// With searchAll, ancestors are searched with mask None instead of the
					// caller's access mask. The recursive call re-enters the lock.
					CoreModel.TypeFindMethodsMask parentAccess = access;
					if (searchAll)
						parentAccess = CoreModel.TypeFindMethodsMask.None;
					return IsImplemented(context, type.ParentType, interfaceType, member, parentAccess, searchAll);
				}
				return false;
			}
			finally
			{
				ExitLock();
			}
		}
		/// <summary>
		/// Uses a CompositeType of the interface and the type as the context passed to
		/// SignaturesMatch. The search uses All at the first level and None for ancestors.
		/// </summary>
		public bool IsImplemented(CoreModel.TypeReference type, CoreModel.TypeReference interfaceType, CoreModel.MethodSymbol member)
		{
			CoreModel.TypeReference context = new CoreModel.CompositeType(this, new CoreModel.TypeReference[] { interfaceType, type });
			return IsImplemented(context, type, interfaceType, member, CoreModel.TypeFindMethodsMask.All, true);
		}
		/// <summary>
		/// Gives the FullName of the symbol's type, with ".Name" added for a member. For example,
		/// member Count declared in a type whose full name is A.B gives A.B.Count. Any other
		/// symbol, or a member with no declaring type, gives null, and exceptions from GetSymbolAt
		/// pass through.
		/// </summary>
		public string GetQualifiedNameAt(ParseTree.CodeDocument document, ParseTree.SyntaxNode node)
		{
			EnterLock();
			string result;
			try
			{
				result = null;
				CoreModel.Symbol symbol = GetSymbolAt(document, node);
				CoreModel.TypeReference type = null;
				string name = null;
				if (symbol is CoreModel.MemberDefinition)
				{
					type = ((CoreModel.MemberDefinition)symbol).DeclaringType;
					name = symbol.Name;
				}
				else if (symbol is CoreModel.TypeReference)
				{
					type = symbol as CoreModel.TypeReference;
				}
				if (type != null)
				{
					if (string.IsNullOrEmpty(name))
					{
						result = type.FullName;
					}
					else
					{
						result = string.Format("{0}.{1}", type.FullName, name);
					}
				}
			}
			finally
			{
				ExitLock();
			}
			return result;
		}
		/// <summary>
		/// Writes the delegate's INVOKE parameters as "(name: type; name: type)", so x of Integer
		/// and s of String give (x: Integer; s: String). A non-delegate type, or a delegate without
		/// INVOKE, gives an empty string. Type names are formatted relative to the delegate type,
		/// and a parameter without a type shows a resource string instead.
		/// </summary>
		public string GetDelegateParameters(CoreModel.TypeReference type)
		{
			CoreModel.MethodList methods = new CoreModel.MethodList();
			EnterLock();
			CoreModel.MethodSymbol invoke;
			CoreModel.ParameterSymbol parameter;
			CoreModel.TypeReference parameterType;
			string result;
			try
			{
				if (!type.IsDelegate)
				{
					result = "";
					return result;
				}
				result = "";
				type.GetMethods(CoreModel.TypeFindMethodsMask.None, "INVOKE", methods);
				if (methods.Count > 0)
				{
					invoke = methods.GetMember(0);
					StringBuilder builder = new StringBuilder();
					builder.Append('(');
					for (int i = 0; i < ((CoreModel.MethodSymbol)invoke).ParameterCount; i++)
					{
						if (i > 0)
						{
							builder.Append("; ");
						}
						parameter = ((CoreModel.MethodSymbol)invoke).GetParameter(i);
						builder.Append(parameter.Name);
						builder.Append(": ");
						parameterType = parameter.Type;
						if (parameterType == null)
						{
							builder.Append(BranoMex.Prirara.Compiler.Properties.Resources.__nd39823bf60b65bdfc6774063);
						}
						else
						{
							builder.Append(CoreModel.SymbolHelper.FormatTypeName(base.GetTypeName(type, parameterType)));
						}
					}
					builder.Append(')');
					result = builder.ToString();
				}
			}
			finally
			{
				ExitLock();
			}
			return result;
		}
		/// <summary>
		/// Refills Overloads from the OverloadCandidate entries in Candidates when node lies before
		/// the original node. Normally end is compared with end; with compareStart, start is
		/// compared with start. For example, a node ending at 20 against an original ending at 25
		/// refills the list. Nothing changes without an overload list or node, or when node is not
		/// before.
		/// </summary>
		public void UpdateOverloads(SymbolContext context, ParseTree.SyntaxNode node, bool compareStart)
		{
			if (context.Overloads == null) return;
			if (node == null) return;
			bool before;
			if (!compareStart)
			{
				before = node.GetEndPoint(true) < context.OriginalNode.GetEndPoint(true);
			}
			else
			{
				before = node.GetStartPoint() < context.OriginalNode.GetStartPoint();
			}
			if (before)
			{
				context.Overloads.Clear();
				for (int i = 0; i < context.Candidates.Count; i++)
				{
					OverloadCandidate candidate = context.Candidates[i] as OverloadCandidate;
					if (candidate != null) context.Overloads.Add((CoreModel.MemberDefinition)candidate);
				}
			}
		}
		/// <summary>
		/// Returns the names of methods on typeName whose signature key equals the delegate's
		/// INVOKE key. An unknown delegate type, or a typeName that names no type, gives an empty array.
		/// </summary>
		public string[] GetCompatibleMethods(string typeName, string delegateUnit, string delegateTypeName)
		{
			EnterLock();
			string[] result;
			try
			{
				result = new string[0];
				CoreModel.TypeReference delegateType = LookupType(delegateUnit, delegateTypeName);
				if (delegateType != null)
				{
					CoreModel.TypeReference type = FindType(CoreModel.Helpers.ToUpperFast(typeName));
					CoreModel.MethodList methods = new CoreModel.MethodList();
					delegateType.GetMethods(CoreModel.TypeFindMethodsMask.None, "INVOKE", methods);
					if (methods.Count > 0 && type != null)
					{
						// Only the first INVOKE is used as the pattern. The list is then cleared
						// and reused for the target type's methods, and a name is added once for
						// each matching overload.
						string signature = BuildSignatureKey(methods.GetMember(0));
						List<string> names = new List<string>();
						methods.Clear();
						type.GetMethods(CoreModel.TypeFindMethodsMask.All, "", methods);
						for (int i = 0; i < methods.Count; i++)
						{
							string candidate = BuildSignatureKey(methods.GetMember(i));
							if (candidate == signature)
							{
								names.Add(methods.GetMember(i).Name);
							}
						}
						result = names.ToArray();
					}
				}
			}
			finally
			{
				ExitLock();
			}
			return result;
		}
	}
}
