using System;
using System.Text;
using BranoMex.Prirara.Compiler;
using BranoMex.Prirara.Compiler.Properties;
using BranoMex.Prirara.CodeModel;
namespace b
{
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
	public class TypeNameNode : SyntaxNode
	{
		protected string normalizedQualifier = "";
		
		protected string normalizedLeafName = "";
		
		private string replacementText = "";
		
		protected TypeParameterList pendingGenericArgs;
		
		protected TypeParameterList genericArgs;
		/// <summary>
		/// Cached on first use; an empty result is computed again on every call.
		/// </summary>
		private string GetNormalizedLeafName()
		{
			if ((normalizedLeafName.Length == 0))
				this.normalizedLeafName = ڄ.ڇ.ᅰ(LeafName);
			return normalizedLeafName;
		}
		
		private string GetNormalizedQualifier()
		{
			if ((normalizedQualifier.Length == 0))
				this.normalizedQualifier = ڄ.ڇ.ᅰ(Qualifier);
			return normalizedQualifier;
		}
		
		/// <summary>
		/// Joins every name part except the last, with its separators. For an unnamed constructor
		/// or finalizer the count is raised by one, so the whole name is returned as the qualifier.
		/// </summary>
		protected string GetQualifier()
		{
			StringBuilder result = new StringBuilder("");
			int index, seen;
			int partCount = 0;
			foreach (SyntaxNode child in this)
			{
				if (child is ᄭ)
					partCount++;
			}
			index = 0;
			seen = 0;
			bool isConstructorName = false;
			if (ᅭ is MethodHeaderNode)
			{
				MethodKind kind = ((MethodHeaderNode)ᅭ).Kind;
				isConstructorName = kind == MethodKind.Value1 || kind == MethodKind.Value2;
			}
			if (isConstructorName && FindDescendantOfKind(MessageCode.ᄝ) == null)
				partCount++;
			while (seen < partCount - 1 && index < ا)
			{
				if (this[index] is ᄭ)
					seen++;
				if (this[index] is ᄭ || this[index] is 㽵)
					result.Append(this[index].ToString());
				index++;
			}
			// Generic arguments that came before a separator are added to the qualifier.
			if ((pendingGenericArgs != null))
				result.Append(pendingGenericArgs.sw);
			return result.ToString();
		}
		
		/// <summary>
		/// State machine: 㿤 reads one name part, ᵾ reads generic arguments after it, 㿣 reads a
		/// separator. Parsing ends at the first token that continues none of them.
		/// </summary>
		protected override void DoParse()
		{
			䇠 state;
			bool afterGenericArgs = false;
			state = 䇠.㿤;
			while (true)
			{
				switch (state)
				{
					case 䇠.ᵾ:
						pendingGenericArgs = new TypeParameterList(㻴);
						this.ݯ(pendingGenericArgs);
						// A double colon acts as a separator only when bit 2 of Ԏ is clear.
						if (㻴.㽑() == ځ.ڂ.double_colon && 0 == ((int)㻴.Ԏ & 2))
							this.㼐(new 㽵(㻴, 㻴.abq));
						else if (㻴.㽑() == ځ.ڂ.dot)
							this.㼐(new 㽵(㻴, 㻴.abq));
						else
						{
							// Generic arguments with no separator after them belong to the leaf
							// name, so they move from pending to final.
							genericArgs = pendingGenericArgs;
							pendingGenericArgs = null;
							return;
						}
						afterGenericArgs = true;
						state = 䇠.㿤;
						break;
					
					case 䇠.㿣:
						if (㻴.㽑() == ځ.ڂ.double_colon && 0 == ((int)㻴.Ԏ & 2))
							this.㼐(new 㽵(㻴, 㻴.abq));
						else if (㻴.㽑() == ځ.ڂ.dot)
							this.㼐(new 㽵(㻴, 㻴.abq));
						else
							return;
						state = 䇠.㿤;
						break;
					
					case 䇠.㿤:
						if (㻴.㽑() == ځ.ڂ.global_prefix)
						{
							this.ݯ(new ᄸ(㻴, 㻴.abq));
							㻴.ڍ(this);
						}
						else if (㻴.abq.ᇴ)
						{
							this.ݯ(new ᄭ(㻴, 㻴.abq));
							㻴.ڍ(this);
						}
						else if (㻴.㽑() == ځ.ڂ.unknown_identifier || 㻴.㽑() == ځ.ڂ.type_identifier)
							this.㼐(new ᄭ(㻴, 㻴.abq));
						else
						{
							this.㼙(ᄦ.㼹, Resources.ᨸ, ᄈ.Value2);
							return;
						}
						if (afterGenericArgs)
						{
							if (㻴.㽑() == ځ.ڂ.less_than)
							{
								genericArgs = new TypeParameterList(㻴);
								this.ݯ(genericArgs);
							}
							// After generic arguments, a name part followed by a dot clears
							// genericArgs, so only the last part keeps them.
							if (㻴.㽑() != ځ.ڂ.dot)
								return;
							genericArgs = null;
						}
						if (㻴.㽑() == ځ.ڂ.less_than)
							state = 䇠.ᵾ;
						else
							state = 䇠.㿣;
						break;
				}
			}
		}
		/// <summary>
		/// Returns the last name part, followed by its generic arguments when requested.
		/// </summary>
		public string GetLeafName([global::System.Runtime.InteropServices.DefaultParameterValue(true)] bool includeGenericArgs)
		{
			int index = ا - 1;
			while (true)
			{
				if ((((index < 0) || ((this[index] is ᄭ)))))
					break;
				index--;
			}
			string result;
			if ((index >= 0))
			{
				result = this[index].ToString();
				if ((((includeGenericArgs) && ((genericArgs != null)))))
					result += genericArgs.sw;
			}
			else
				result = "";
			return result;
		}
		
		/// <summary>
		/// Returns the end of the node before the last name part, or the start of this node when
		/// the name has a single part.
		/// </summary>
		public SourcePosition GetQualifierEnd([global::System.Runtime.InteropServices.DefaultParameterValue(true)] bool inclusive)
		{
			int index, seen;
			int partCount = 0;
			foreach (SyntaxNode child in this)
			{
				if (child is ᄭ)
					partCount++;
			}
			index = 0;
			seen = 0;
			while (true)
			{
				if ((((seen >= (partCount - 1)) || ((index >= ا)))))
					break;
				if ((this[index] is ᄭ))
					seen++;
				index++;
			}
			if ((index > 0))
				return this[index - 1].GetEndPoint(inclusive);
			else
				return this.GetStartPoint();
		}
		
		public SourcePosition GetLeafNameStart()
		{
			int index = ا - 1;
			while (true)
			{
				if ((((index < 0) || ((this[index] is ᄭ)))))
					break;
				index--;
			}
			if ((index >= 0))
				return this[index].GetStartPoint();
			else
				return this.GetStartPoint();
		}
		
		public override string GetString(bool includeGenericArgs)
		{
			StringBuilder result = new StringBuilder("");
			foreach (SyntaxNode child in this)
			{
				if (child is ᄭ || child is 㽵)
					result.Append(child.ToString());
				else if (child is TypeParameterList)
				{
					if (includeGenericArgs)
						result.Append(child.ToString());
					else
						result.Append(((TypeParameterList)child).sw);
				}
				else if (includeGenericArgs)
					result.Append(child.ToString());
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Type names compare by 㻰 alone; when that differs, the result is false.
		/// </summary>
		public override bool IsEqual(SyntaxNode other, a.CodeCompletionProvider provider)
		{
			if (other == null)
				return false;
			bool result = default(bool);
			if ((other is TypeNameNode))
			{
				if ((((TypeNameNode)(other)).㻰 == 㻰))
					return true;
			}
			else
				result = base.IsEqual(other, provider);
			return result;
		}
		
		/// <summary>
		/// Non-empty replacement text is written in place of the parsed name.
		/// </summary>
		public override void CodeGen(int indent, StringBuilder builder)
		{
			if ((replacementText.Length > 0))
			{
				builder.Append(replacementText);
				if ((ᅢ() is ᄥ))
					builder.Append(' ');
			}
			else
				builder.Append(GetString(true));
		}
		
		/// <summary>
		/// Like the qualifier, but generic argument lists are written as a backtick and their
		/// count, e.g. "A`2.B". The leaf's own arguments are skipped unless this is a constructor
		/// name, where they are added at the end.
		/// </summary>
		public string GetQualifierMetadataName()
		{
			StringBuilder result = new StringBuilder("");
			int index, seen;
			int partCount = 0;
			foreach (SyntaxNode child in this)
			{
				if (child is ᄭ)
					partCount++;
			}
			index = 0;
			seen = 0;
			bool isConstructorName = false;
			if (ᅭ is MethodHeaderNode)
			{
				MethodKind kind = ((MethodHeaderNode)ᅭ).Kind;
				isConstructorName = kind == MethodKind.Value1 || kind == MethodKind.Value2;
			}
			if (isConstructorName && FindDescendantOfKind(MessageCode.ᄝ) == null)
				partCount++;
			while (index < ا)
			{
				if (this[index] is ᄭ)
					seen++;
				if (seen >= partCount - 1 && this[index].NextSibling(true) is ᄭ)
					break;
				if (this[index] is ᄭ || this[index] is 㽵)
					result.Append(this[index].ToString());
				else if (this[index] is TypeParameterList && !object.ReferenceEquals(genericArgs, this[index]))
				{
					result.Append('`');
					result.Append(((TypeParameterList)this[index]).ሄ.Count);
				}
				index++;
			}
			if (isConstructorName && genericArgs != null)
			{
				result.Append('`');
				result.Append(genericArgs.ሄ.Count);
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Every name part with its separators, then a backtick and the leaf's generic argument
		/// count, e.g. "N.List`1".
		/// </summary>
		public string GetFullMetadataName()
		{
			StringBuilder result = new StringBuilder("");
			int index, seen;
			int partCount = 0;
			foreach (SyntaxNode child in this)
			{
				if (child is ᄭ)
					partCount++;
			}
			index = 0;
			seen = 0;
			while (true)
			{
				if ((((seen >= partCount) || ((index >= ا)))))
					break;
				if ((this[index] is ᄭ))
					seen++;
				if (this[index] is ᄭ || this[index] is 㽵)
					result.Append(this[index].ToString());
				index++;
			}
			if ((genericArgs != null))
			{
				result.Append('`');
				result.Append(genericArgs.ሄ.Count);
			}
			return result.ToString();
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
		
		public string Qualifier
		{
			get
			{
				return GetQualifier();
			}
		}
		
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
