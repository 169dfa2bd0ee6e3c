/*
 * Parses a dotted or double-colon separated name, with optional generic argument lists, into
 * Identifier, Symbol, KeywordNode and TypeParameterList children. Several string views of the name
 * are rebuilt from those children on demand: qualifier, leaf name, full text, and metadata names
 * in which generic lists become "`N". genericArgs holds the list on the last part, and
 * pendingGenericArgs holds the last list read on an earlier part. When the parent is a constructor
 * or finalizer header and the kind ᄝ is not found among the descendants, the qualifier methods
 * count one extra part. The whole name then counts as qualifier.
 */
using System;
using System.Text;
using BranoMex.Prirara.Compiler;
using BranoMex.Prirara.Compiler.Properties;
using BranoMex.Prirara.CodeModel;
namespace ParseTree
{
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
	public class TypeNameNode : SyntaxNode
	{
		/// <summary>
		/// The normalized qualifier and leaf name are computed on first read and kept. A result of
		/// length zero is recomputed on each read.
		/// </summary>
		protected string normalizedQualifier = "";
		
		protected string normalizedLeafName = "";
		
		private string replacementText = "";
		
		/// <summary>
		/// The generic list read after a part that the name continued past; it stays set after
		/// parsing and is appended by GetQualifier.
		/// </summary>
		protected TypeParameterList pendingGenericArgs;
		
		/// <summary>
		/// The generic list on the last part; null when that part has none.
		/// </summary>
		protected TypeParameterList genericArgs;
		private string GetNormalizedLeafName()
		{
			if ((normalizedLeafName.Length == 0))
				this.normalizedLeafName = Utilities.TextHelper.Normalize(LeafName);
			return normalizedLeafName;
		}
		
		private string GetNormalizedQualifier()
		{
			if ((normalizedQualifier.Length == 0))
				this.normalizedQualifier = Utilities.TextHelper.Normalize(Qualifier);
			return normalizedQualifier;
		}
		
		/// <summary>
		/// Copies Identifier and Symbol children up to the second-to-last part, so keyword children
		/// are left out. For example, "A.B.C" has three parts and yields "A.B", without the dot
		/// before C.
		/// </summary>
		protected string GetQualifier()
		{
			StringBuilder result = new StringBuilder("");
			int index, seen;
			int partCount = 0;
			foreach (SyntaxNode child in this)
			{
				if (child is Identifier)
					partCount++;
			}
			index = 0;
			seen = 0;
			bool isConstructorName = false;
			if (Parent is MethodHeaderNode)
			{
				MethodKind kind = ((MethodHeaderNode)Parent).Kind;
				isConstructorName = kind == MethodKind.Value1 || kind == MethodKind.Value2;
			}
			// For example, a constructor header named "TFoo" counts two parts, so its qualifier is
			// "TFoo".
			if (isConstructorName && FindDescendantOfKind(MessageCode.ᄝ) == null)
				partCount++;
			while (seen < partCount - 1 && index < ChildCount)
			{
				if (this[index] is Identifier)
					seen++;
				if (this[index] is Identifier || this[index] is Symbol)
					result.Append(this[index].ToString());
				index++;
			}
			if ((pendingGenericArgs != null))
				result.Append(pendingGenericArgs.GetString(false));
			return result.ToString();
		}
		
		/// <summary>
		/// State machine: Part reads one name part, GenericArgs reads generic arguments after it,
		/// Separator reads a separator. Parsing ends at the first token that continues none of them.
		/// </summary>
		protected override void DoParse()
		{
			NameState state;
			bool afterGenericArgs = false;
			state = NameState.Part;
			while (true)
			{
				switch (state)
				{
					case NameState.GenericArgs:
						// This list follows a part. If a dot follows, or a double colon is
						// allowed, the name continues and the list stays pending. Otherwise it
						// moves to genericArgs and parsing ends.
						pendingGenericArgs = new TypeParameterList(Reader);
						this.AddChild(pendingGenericArgs);
						// A double colon acts as a separator only when bit 2 of Reader.Flags is clear.
						if (Reader.PeekKind() == Tokens.TokenKind.DoubleColon && 0 == ((int)Reader.Flags & 2))
							this.AddAndAdvance(new Symbol(Reader, Reader.Current));
						else if (Reader.PeekKind() == Tokens.TokenKind.Dot)
							this.AddAndAdvance(new Symbol(Reader, Reader.Current));
						else
						{
							genericArgs = pendingGenericArgs;
							pendingGenericArgs = null;
							return;
						}
						afterGenericArgs = true;
						state = NameState.Part;
						break;
					
					case NameState.Separator:
						if (Reader.PeekKind() == Tokens.TokenKind.DoubleColon && 0 == ((int)Reader.Flags & 2))
							this.AddAndAdvance(new Symbol(Reader, Reader.Current));
						else if (Reader.PeekKind() == Tokens.TokenKind.Dot)
							this.AddAndAdvance(new Symbol(Reader, Reader.Current));
						else
							return;
						state = NameState.Part;
						break;
					
					case NameState.Part:
						// The Global keyword is added as a KeywordNode, not an Identifier, so it
						// is not counted as a name part.
						if (Reader.PeekKind() == Tokens.TokenKind.Global)
						{
							this.AddChild(new KeywordNode(Reader, Reader.Current));
							Reader.Advance(this);
						}
						else if (Reader.Current.IsKeyword)
						{
							this.AddChild(new Identifier(Reader, Reader.Current));
							Reader.Advance(this);
						}
						else if (Reader.PeekKind() == Tokens.TokenKind.Identifier || Reader.PeekKind() == Tokens.TokenKind.Identifier)
							this.AddAndAdvance(new Identifier(Reader, Reader.Current));
						else
						{
							// Reached when no part follows a separator or the name is empty. An
							// error is attached and parsing stops.
							this.AttachNotification(MessageKind.Error, Resources.ᨸ, MessageSeverity.Value2);
							return;
						}
						// After a generic list earlier in the name, this part may take its own
						// list. Only a dot continues the name from here. For "A<T>.B<U>",
						// genericArgs ends as <U> and pendingGenericArgs as <T>.
						if (afterGenericArgs)
						{
							if (Reader.PeekKind() == Tokens.TokenKind.LessThan)
							{
								genericArgs = new TypeParameterList(Reader);
								this.AddChild(genericArgs);
							}
							if (Reader.PeekKind() != Tokens.TokenKind.Dot)
								return;
							// The name goes on past this part, so its list no longer counts as the
							// last part's.
							genericArgs = null;
						}
						if (Reader.PeekKind() == Tokens.TokenKind.LessThan)
							state = NameState.GenericArgs;
						else
							state = NameState.Separator;
						break;
				}
			}
		}
		/// <summary>
		/// Returns the last name part, followed by its generic arguments when requested.
		/// </summary>
		public string GetLeafName([global::System.Runtime.InteropServices.DefaultParameterValue(true)] bool includeGenericArgs)
		{
			// Scans backwards for the last Identifier child. With none, for example a name holding
			// only a keyword, the result is empty.
			int index = ChildCount - 1;
			while (true)
			{
				if ((((index < 0) || ((this[index] is Identifier)))))
					break;
				index--;
			}
			string result;
			if ((index >= 0))
			{
				result = this[index].ToString();
				if ((((includeGenericArgs) && ((genericArgs != null)))))
					result += genericArgs.GetString(false);
			}
			else
				result = "";
			return result;
		}
		
		/// <summary>
		/// Returns the end of the child just before the last part; for "A.B.C" that is the end of
		/// B. For a single-part name it returns the node's start. Unlike GetQualifier, this does
		/// not count the constructor's extra part.
		/// </summary>
		public SourcePosition GetQualifierEnd([global::System.Runtime.InteropServices.DefaultParameterValue(true)] bool inclusive)
		{
			int index, seen;
			int partCount = 0;
			foreach (SyntaxNode child in this)
			{
				if (child is Identifier)
					partCount++;
			}
			index = 0;
			seen = 0;
			while (true)
			{
				if ((((seen >= (partCount - 1)) || ((index >= ChildCount)))))
					break;
				if ((this[index] is Identifier))
					seen++;
				index++;
			}
			if ((index > 0))
				return this[index - 1].GetEndPoint(inclusive);
			else
				return this.GetStartPoint();
		}
		
		/// <summary>
		/// The start of the last Identifier child, or the node's own start when there is none.
		/// </summary>
		public SourcePosition GetLeafNameStart()
		{
			int index = ChildCount - 1;
			while (true)
			{
				if ((((index < 0) || ((this[index] is Identifier)))))
					break;
				index--;
			}
			if ((index >= 0))
				return this[index].GetStartPoint();
			else
				return this.GetStartPoint();
		}
		
		/// <summary>
		/// With includeGenericArgs false, keyword children are dropped and generic lists use
		/// GetString(false). With true, every child's ToString is used.
		/// </summary>
		public override string GetString(bool includeGenericArgs)
		{
			StringBuilder result = new StringBuilder("");
			foreach (SyntaxNode child in this)
			{
				if (child is Identifier || child is Symbol)
					result.Append(child.ToString());
				else if (child is TypeParameterList)
				{
					if (includeGenericArgs)
						result.Append(child.ToString());
					else
						result.Append(((TypeParameterList)child).GetString(false));
				}
				else if (includeGenericArgs)
					result.Append(child.ToString());
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Type names compare by NormalizedText alone; when that differs, the result is false.
		/// </summary>
		public override bool IsEqual(SyntaxNode other, CodeCompletion.CodeCompletionProvider provider)
		{
			if (other == null)
				return false;
			bool result = default(bool);
			if ((other is TypeNameNode))
			{
				if ((((TypeNameNode)(other)).NormalizedText == NormalizedText))
					return true;
			}
			else
				result = base.IsEqual(other, provider);
			return result;
		}
		
		/// <summary>
		/// A non-empty ReplacementText is written instead of the parsed name, followed by a space
		/// when the next sibling is a keyword.
		/// </summary>
		public override void CodeGen(int indent, StringBuilder builder)
		{
			if ((replacementText.Length > 0))
			{
				builder.Append(replacementText);
				if ((NextSibling() is KeywordNode))
					builder.Append(' ');
			}
			else
				builder.Append(GetString(true));
		}
		
		/// <summary>
		/// Copies Identifier and Symbol children and stops before the last counted part. Every
		/// generic list except genericArgs becomes "`" plus its unit count, for example "`1" for a
		/// list with one unit.
		/// </summary>
		public string GetQualifierMetadataName()
		{
			StringBuilder result = new StringBuilder("");
			int index, seen;
			int partCount = 0;
			foreach (SyntaxNode child in this)
			{
				if (child is Identifier)
					partCount++;
			}
			index = 0;
			seen = 0;
			bool isConstructorName = false;
			if (Parent is MethodHeaderNode)
			{
				MethodKind kind = ((MethodHeaderNode)Parent).Kind;
				isConstructorName = kind == MethodKind.Value1 || kind == MethodKind.Value2;
			}
			if (isConstructorName && FindDescendantOfKind(MessageCode.ᄝ) == null)
				partCount++;
			while (index < ChildCount)
			{
				if (this[index] is Identifier)
					seen++;
				if (seen >= partCount - 1 && this[index].NextSibling(true) is Identifier)
					break;
				if (this[index] is Identifier || this[index] is Symbol)
					result.Append(this[index].ToString());
				else if (this[index] is TypeParameterList && !object.ReferenceEquals(genericArgs, this[index]))
				{
					result.Append('`');
					result.Append(((TypeParameterList)this[index]).Units.Count);
				}
				index++;
			}
			// A constructor or finalizer name keeps its own list's count. For example,
			// "constructor TFoo<T>" gives "TFoo`1".
			if (isConstructorName && genericArgs != null)
			{
				result.Append('`');
				result.Append(genericArgs.Units.Count);
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Copies every part and separator, drops the generic lists on earlier parts, and then
		/// appends the count of genericArgs. For example, "A&lt;T&gt;.B&lt;U,V&gt;" gives "A.B`2"
		/// when the last list has two units.
		/// </summary>
		public string GetFullMetadataName()
		{
			StringBuilder result = new StringBuilder("");
			int index, seen;
			int partCount = 0;
			foreach (SyntaxNode child in this)
			{
				if (child is Identifier)
					partCount++;
			}
			index = 0;
			seen = 0;
			while (true)
			{
				if ((((seen >= partCount) || ((index >= ChildCount)))))
					break;
				if ((this[index] is Identifier))
					seen++;
				if (this[index] is Identifier || this[index] is Symbol)
					result.Append(this[index].ToString());
				index++;
			}
			if ((genericArgs != null))
			{
				result.Append('`');
				result.Append(genericArgs.Units.Count);
			}
			return result.ToString();
		}
		
		private enum NameState
		{
			Part,
			GenericArgs,
			Separator,
		}

		/// <summary>The whole name as written, in the normalized (lower-case) form names compare in.</summary>
		public string NormalizedText
		{
			get
			{
				return Utilities.TextHelper.Normalize(GetString(false));
			}
		}

		public TypeParameterList GenericArguments
		{
			get
			{
				return this.genericArgs;
			}
		}
		public TypeNameNode()
		{
		}
		
		public TypeNameNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : 
				base(parser, context)
		{
		}
		
		public TypeNameNode(TokenList parser) : 
				base(parser)
		{
		}
		
		/// <summary>The qualifier ("A.B" of "A.B.C"), as the routine scope lookup names it.</summary>
		public string Prefix { get { return Qualifier; } }

		/// <summary>The qualifier's metadata name (GetQualifierMetadataName): the type a method header names.</summary>
		public string GetFullName()
		{
			return GetQualifierMetadataName();
		}

		/// <summary>The name as written (GetString without generic arguments): an unnamed constructor's class.</summary>
		public string GetName()
		{
			return GetString(false);
		}

		/// <summary>
		/// Recomputed from the children on every read; it is not cached.
		/// </summary>
		public string Qualifier
		{
			get
			{
				return GetQualifier();
			}
		}
		
		/// <summary>
		/// The leaf name includes its generic arguments, so NormalizedLeafName includes them too.
		/// </summary>
		public string LeafName
		{
			get
			{
				return this.GetLeafName(true);
			}
		}
		
		public string NormalizedQualifier
		{
			get
			{
				return GetNormalizedQualifier();
			}
		}
		
		public string NormalizedLeafName
		{
			get
			{
				return GetNormalizedLeafName();
			}
		}
		
		/// <summary>
		/// Read only by CodeGen, where a non-empty value replaces the name's own text.
		/// </summary>
		public string ReplacementText
		{
			get
			{
				return this.replacementText;
			}
			set
			{
				this.replacementText = value;
			}
		}
		
		public override MessageCode NodeType
		{
			get
			{
				return MessageCode.Value157;
			}
		}
	}
}
