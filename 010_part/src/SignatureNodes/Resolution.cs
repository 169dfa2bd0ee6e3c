/*
 * Declares the data attached to declaration nodes: a shared base with member, export, origin and
 * completeness fields, which Resolution extends with an IsResolved flag and Placeholder uses as it
 * is.
 */
using SignatureNodes;
using Binary;

namespace SignatureNodes
{
	internal sealed class Resolution : ResolutionBase
	{
		public bool IsResolved;
		
		public Resolution()
		{}
	}
	
	internal abstract class ResolutionBase
	{
		public ModelEntry[] Members;
		
		public bool IsExported;
		
		public OriginInfo Origin;
		
		public bool IsComplete;
		
		protected ResolutionBase()
		{}
	}
	
	internal sealed class ModelEntry
	{
		public ModelEntry.EntryKind Kind;
		
		public Mono.Cecil.MetadataToken Category;
		
		public ModelEntry()
		{}
		
		/// <summary>
		/// One shared zero-length array that can stand in wherever an empty entry list is needed,
		/// without a new allocation.
		/// </summary>
		public static ModelEntry[] Empty = new ModelEntry[0];
		
		public enum EntryKind : byte
		{
			None = 0,
			
			Indexed = 32,
			
			Matched = 31,
		}
	}
	
	internal class OriginInfo
	{
		public BranoMex.Prirara.PERWAPI.ElementTypeCode Source;
		
		public OriginInfo(BranoMex.Prirara.PERWAPI.ElementTypeCode source)
		{
			Source = source;
		}
	}
	
	internal sealed class Placeholder : ResolutionBase
	{
		public Placeholder()
		{}
	}
}
