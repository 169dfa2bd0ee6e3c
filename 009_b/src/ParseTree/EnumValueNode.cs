/*
 * Parses one enumeration value, a name optionally followed by "=" and an expression, into child
 * nodes and supplies the name as its display text. The constructor copies the attribute sections
 * and then parses at once. When no name starts the value, the tokens are passed to ParseUntil with
 * comma and close paren as stop kinds.
 */
using System.Text;
using BranoMex.Prirara.Compiler;
using BranoMex.Prirara.Compiler.Properties;
using BranoMex.Prirara.CodeModel;
namespace ParseTree
{
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
	public sealed class EnumValueNode : DisplayNodeBase
	{
		private QualifiedName identifier;
		
		private ParseNode modifiers;
		/// <summary>
		/// When no name was parsed, the display text is empty rather than null.
		/// </summary>
		protected override string GetDisplayText()
		{
			if ((identifier == null))
				return "";
			else
				return identifier.GetString(false);
		}
		
		protected override Operator GetDisplayImage()
		{
			return Operator.㸟;
		}
		
		protected override string GetDisplayDescription()
		{
			return "";
		}
		
		protected override string GetDisplayDescriptionEx()
		{
			return "";
		}
		/// <summary>
		/// The attribute sections are added before DoParse runs, so they are already present while
		/// the value is parsed.
		/// </summary>
		public EnumValueNode(TokenList parser, AttributeSectionCollection tokens)
		{
			this.Initialize(parser, false);
			attributes.AddRange(tokens);
			this.DoParse();
		}
		
		protected override void DoParse()
		{
			Visibility = ScopeKind.グ;
			// A keyword token is also accepted as the value's name.
			if ((Reader.Current.IsKeyword || Reader.PeekKind() == Tokens.TokenKind.Identifier))
			{
				identifier = new QualifiedName(Reader, QualifiedNameMode.Value0);
				this.AddChild(identifier);
				// The "=" token becomes its own child, and the expression follows it as the next
				// child.
				if ((Reader.PeekKind() == Tokens.TokenKind.Equal))
				{
					this.AddAndAdvance(new TokenNode(Reader, Reader.Current));
					modifiers = ParseNode.ParseExpression(Reader);
					this.AddChild(modifiers);
				}
			}
			else
				this.ParseUntil(new Tokens.TokenKind[] {Tokens.TokenKind.Comma, Tokens.TokenKind.CloseParen}, true);
		}
		
		public QualifiedName Identifier
		{
			get
			{
				return this.identifier;
			}
		}
		
		public ParseNode Modifiers
		{
			get
			{
				return this.modifiers;
			}
		}
		
		public override MessageCode NodeType
		{
			get
			{
				return MessageCode.㾈;
			}
		}
	}
}
