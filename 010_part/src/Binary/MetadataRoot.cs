/*
 * Holds a metadata root for its owning Image as a header plus a stream table. Accept walks it in a
 * fixed order: BeginVisit on the root, the header's VisitHeader, the streams, then EndVisit.
 * Header and Streams are only set through their properties, so both must be assigned before Accept
 * is called.
 */
namespace Binary
{
	public sealed class MetadataRoot : MetadataElement
	{
		private MetadataRoot.MetadataHeader header;
		
		private Image owner;
		
		private StreamTable streams;
		
		public MetadataRoot.MetadataHeader Header
		{
			get
			{
				return header;
			}
			set
			{
				header = value;
			}
		}
		
		public StreamTable Streams
		{
			get
			{
				return streams;
			}
			set
			{
				streams = value;
			}
		}
		
		internal MetadataRoot(Image owner)
		{
			this.owner = owner;
		}
		
		public Image GetOwner()
		{
			return owner;
		}
		
		public void Accept(MetadataVisitor visitor)
		{
			visitor.BeginVisit(this);
			header.Accept(visitor);
			streams.Accept(visitor);
			visitor.EndVisit(this);
		}
		
		public sealed class MetadataHeader : MetadataElement, IPart
		{
			public const uint Signature = 1112167234u;
			
			public uint Magic;
			
			public ushort MajorVersion;
			
			public ushort MinorVersion;
			
			public uint Reserved;
			
			public string Version;
			
			public ushort Flags;
			
			public ushort StreamCount;
			
			internal MetadataHeader()
			{}
			
			public void Initialize()
			{
				// Stamps the fixed signature and zeroes Reserved and Flags; the versions, Version
				// and StreamCount are left for the caller to fill.
				Magic = MetadataRoot.MetadataHeader.Signature;
				Reserved = 0u;
				Flags = 0;
			}
			
			public void Accept(MetadataVisitor visitor)
			{
				visitor.VisitHeader(this);
			}
		}
	}
}
