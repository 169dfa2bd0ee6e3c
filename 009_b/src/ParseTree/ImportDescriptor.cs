/*
 * Holds a name, an Operator image, a source kind, flags and a list of strings as a plain mutable
 * record; each property reads or writes its own backing field directly, with no checks.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using BranoMex.Prirara.Compiler;
using BranoMex.Prirara.Compiler.Properties;
namespace ParseTree
{
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
	public class ImportDescriptor
	{
		/// <summary>
		/// Name is not initialized, so it is null until a caller sets it.
		/// </summary>
		private string name;
		
		private Operator image;
		
		private KeywordSignatureKind source;
		
		private KeywordKind flags = default(KeywordKind);
		
		/// <summary>
		/// Starts as an empty collection so readers can enumerate Entries without a null check,
		/// unless a caller assigns null.
		/// </summary>
		private StringCollection entries = new StringCollection();
		public ImportDescriptor()
		{
		}
		
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
		
		public Operator Image
		{
			get
			{
				return this.image;
			}
			set
			{
				this.image = value;
			}
		}
		
		public KeywordSignatureKind Source
		{
			get
			{
				return this.source;
			}
			set
			{
				this.source = value;
			}
		}
		
		public KeywordKind Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}
		
		/// <summary>
		/// The setter swaps the collection reference itself, so a collection obtained earlier from
		/// the getter is no longer the descriptor's Entries.
		/// </summary>
		public StringCollection Entries
		{
			get
			{
				return this.entries;
			}
			set
			{
				this.entries = value;
			}
		}
		
	}
}
