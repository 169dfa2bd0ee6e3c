/*
 * Builds a skeleton of metadata tables from a table stream's raw bytes. A visitor reads one 32-bit
 * row count for each table that is present, then fills each table node with that many blank row
 * objects. The constructor takes the table stream from the container source and opens a reader
 * over its bytes at offset 24. VisitTableCollection must run before the per-table Visit methods,
 * because it adds the table nodes to the root and stores in rowCounts the counts those methods
 * read. The GetNode accessors fetch table objects by index from the stream's own tables, not from
 * that root. The abstract base supplies an overridable hook for every table node.
 */
namespace Binary
{
	internal sealed class BinaryNodeVisitor : NodeVisitorBase
	{
		/// <summary>
		/// Captured once in the constructor and returned unchanged by GetContainer; the table
		/// stream below comes from its Metadata.
		/// </summary>
		private MetadataContainer container;

		/// <summary>
		/// Its Data bytes are what the reader walks, its HasTable answers decide which counts get
		/// read, and the GetNode accessors index into it.
		/// </summary>
		private TablesStream tables;

		/// <summary>
		/// Built in the constructor with this visitor and returned by every GetRowVisitor call, so
		/// all callers share one instance.
		/// </summary>
		private NodeReader nodeReader;

		/// <summary>
		/// Reads the table stream's bytes in sequence; ReadInt32 takes four bytes little-endian and
		/// throws EndOfStreamException when fewer than four remain.
		/// </summary>
		private System.IO.BinaryReader reader;

		/// <summary>
		/// Holds one row count per table index, from 0 to 44. Every slot starts at 0 and is only
		/// set by VisitTableCollection. The size must cover the highest index read there, or assigning index
		/// 44 throws IndexOutOfRangeException.
		/// </summary>
		private int[] rowCounts = new int[45];

		/// <summary>
		/// Order matters: the reader needs tables, and its position is set before NodeReader is
		/// given this visitor, so by then the reader already stands at offset 24.
		/// </summary>
		public BinaryNodeVisitor(ContainerSource source)
		{
			this.container = source.GetContainer();
			this.tables = this.container.Metadata.Tables;
			this.reader = new System.IO.BinaryReader(new System.IO.MemoryStream(this.tables.Data));
			// Reading starts at byte 24 of the table stream data, so the first row count is taken
			// from there. Changing this offset shifts every count read in VisitTableCollection.
			this.reader.BaseStream.Position = 24;
			this.nodeReader = new NodeReader(this);
		}

		public MetadataContainer GetContainer()
		{
			return this.container;
		}

		/// <summary>
		/// Returns the shared reader itself, not a copy. Any read through it moves the same
		/// position that VisitTableCollection and the node reader depend on.
		/// </summary>
		public System.IO.BinaryReader GetReader()
		{
			return this.reader;
		}

		/// <summary>
		/// Returns the single NodeReader made in the constructor rather than a new one, so any
		/// state it keeps persists across calls.
		/// </summary>
		public override RowVisitor GetRowVisitor()
		{
			return this.nodeReader;
		}

		/// <summary>
		/// Only meaningful after VisitTableCollection has run; until then every index returns 0. An index
		/// outside 0 to 44 throws IndexOutOfRangeException.
		/// </summary>
		public int GetNodeCount(int index)
		{
			return this.rowCounts[index];
		}

		/// <summary>
		/// Each GetNode accessor indexes the table stream directly and casts to the type
		/// VisitTableCollection creates for that index, here 32 to AssemblyTable. A non-null entry
		/// of another type makes the cast throw InvalidCastException.
		/// </summary>
		public AssemblyTable GetNode32()
		{
			return (AssemblyTable)this.tables[32];
		}

		/// <summary>
		/// Neither HasTable nor the stored row count is consulted, so this works whether or not
		/// VisitTableCollection has run.
		/// </summary>
		public FieldContainer GetNode34()
		{
			return (FieldContainer)this.tables[34];
		}

		public MethodContainer GetNode33()
		{
			return (MethodContainer)this.tables[33];
		}

		public EventContainer GetNode35()
		{
			return (EventContainer)this.tables[35];
		}

		public PropertyContainer GetNode37()
		{
			return (PropertyContainer)this.tables[37];
		}

		public ParamContainer GetNode36()
		{
			return (ParamContainer)this.tables[36];
		}

		/// <summary>
		/// From here the plain NodeN types follow the same pattern, with the number in the name
		/// equal to the index read.
		/// </summary>
		public Node15 GetNode15()
		{
			return (Node15)this.tables[15];
		}

		public Node11 GetNode11()
		{
			return (Node11)this.tables[11];
		}

		public Node12 GetNode12()
		{
			return (Node12)this.tables[12];
		}

		public Node14 GetNode14()
		{
			return (Node14)this.tables[14];
		}

		public Node20 GetNode20()
		{
			return (Node20)this.tables[20];
		}

		public Node18 GetNode18()
		{
			return (Node18)this.tables[18];
		}

		public Node19 GetNode19()
		{
			return (Node19)this.tables[19];
		}

		public Node39 GetNode39()
		{
			return (Node39)this.tables[39];
		}

		public Node4 GetNode4()
		{
			return (Node4)this.tables[4];
		}

		public Node16 GetNode16()
		{
			return (Node16)this.tables[16];
		}

		public Node13 GetNode13()
		{
			return (Node13)this.tables[13];
		}

		public Node3 GetNode3()
		{
			return (Node3)this.tables[3];
		}

		public Node29 GetNode29()
		{
			return (Node29)this.tables[29];
		}

		/// <summary>
		/// Indices 38, 42, 44 and 28 map to named container types instead of NodeN, as they also do
		/// in VisitTableCollection.
		/// </summary>
		public EventMapContainer GetNode38()
		{
			return (EventMapContainer)this.tables[38];
		}

		public FieldRvaContainer GetNode42()
		{
			return (FieldRvaContainer)this.tables[42];
		}

		public MethodSpecContainer GetNode44()
		{
			return (MethodSpecContainer)this.tables[44];
		}

		public NestedClassContainer GetNode28()
		{
			return (NestedClassContainer)this.tables[28];
		}

		public Node9 GetNode9()
		{
			return (Node9)this.tables[9];
		}

		public Node40 GetNode40()
		{
			return (Node40)this.tables[40];
		}

		public Node10 GetNode10()
		{
			return (Node10)this.tables[10];
		}

		public Node6 GetNode6()
		{
			return (Node6)this.tables[6];
		}

		public Node25 GetNode25()
		{
			return (Node25)this.tables[25];
		}

		public Node5 GetNode5()
		{
			return (Node5)this.tables[5];
		}

		public Node24 GetNode24()
		{
			return (Node24)this.tables[24];
		}

		public Node43 GetNode43()
		{
			return (Node43)this.tables[43];
		}

		/// <summary>
		/// Index 0 holds the first count VisitTableCollection reads, but this accessor works the
		/// same before or after that visit.
		/// </summary>
		public Node0 GetNode0()
		{
			return (Node0)this.tables[0];
		}

		public Node26 GetNode26()
		{
			return (Node26)this.tables[26];
		}

		public Node41 GetNode41()
		{
			return (Node41)this.tables[41];
		}

		public Node8 GetNode8()
		{
			return (Node8)this.tables[8];
		}

		public Node7 GetNode7()
		{
			return (Node7)this.tables[7];
		}

		public Node23 GetNode23()
		{
			return (Node23)this.tables[23];
		}

		public Node21 GetNode21()
		{
			return (Node21)this.tables[21];
		}

		public Node22 GetNode22()
		{
			return (Node22)this.tables[22];
		}

		public Node17 GetNode17()
		{
			return (Node17)this.tables[17];
		}

		public Node2 GetNode2()
		{
			return (Node2)this.tables[2];
		}

		public Node1 GetNode1()
		{
			return (Node1)this.tables[1];
		}

		/// <summary>
		/// Last accessor; none exists for indices 30 or 31.
		/// </summary>
		public Node27 GetNode27()
		{
			return (Node27)this.tables[27];
		}

		/// <summary>
		/// Consumes one Int32 per present table in ascending index order, leaving no gaps for
		/// absent ones. With tables 0, 2 and 32 present, the counts at bytes 24, 28 and 32 land in
		/// slots 0, 2 and 32, and every other slot stays 0. A second call continues from where the
		/// reader stopped and adds another set of nodes to root.
		/// </summary>
		public override void VisitTableCollection(TableCollection root)
		{
			if (this.tables.HasTable(0))
			{
				// The node is added before its count is read, so if ReadInt32 runs out of bytes
				// the root already holds this node.
				root.Add(new Node0());
				this.rowCounts[0] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(1))
			{
				root.Add(new Node1());
				this.rowCounts[1] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(2))
			{
				root.Add(new Node2());
				this.rowCounts[2] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(3))
			{
				root.Add(new Node3());
				this.rowCounts[3] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(4))
			{
				root.Add(new Node4());
				this.rowCounts[4] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(5))
			{
				root.Add(new Node5());
				this.rowCounts[5] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(6))
			{
				root.Add(new Node6());
				this.rowCounts[6] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(7))
			{
				root.Add(new Node7());
				this.rowCounts[7] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(8))
			{
				root.Add(new Node8());
				this.rowCounts[8] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(9))
			{
				root.Add(new Node9());
				this.rowCounts[9] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(10))
			{
				root.Add(new Node10());
				this.rowCounts[10] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(11))
			{
				root.Add(new Node11());
				this.rowCounts[11] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(12))
			{
				root.Add(new Node12());
				this.rowCounts[12] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(13))
			{
				root.Add(new Node13());
				this.rowCounts[13] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(14))
			{
				root.Add(new Node14());
				this.rowCounts[14] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(15))
			{
				root.Add(new Node15());
				this.rowCounts[15] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(16))
			{
				root.Add(new Node16());
				this.rowCounts[16] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(17))
			{
				root.Add(new Node17());
				this.rowCounts[17] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(18))
			{
				root.Add(new Node18());
				this.rowCounts[18] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(19))
			{
				root.Add(new Node19());
				this.rowCounts[19] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(20))
			{
				root.Add(new Node20());
				this.rowCounts[20] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(21))
			{
				root.Add(new Node21());
				this.rowCounts[21] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(22))
			{
				root.Add(new Node22());
				this.rowCounts[22] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(23))
			{
				root.Add(new Node23());
				this.rowCounts[23] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(24))
			{
				root.Add(new Node24());
				this.rowCounts[24] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(25))
			{
				root.Add(new Node25());
				this.rowCounts[25] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(26))
			{
				root.Add(new Node26());
				this.rowCounts[26] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(27))
			{
				root.Add(new Node27());
				this.rowCounts[27] = this.reader.ReadInt32();
			}

			// Index 28 adds a NestedClassContainer instead of a NodeN type; VisitNode28 and
			// GetNode28 use the same type.
			if (this.tables.HasTable(28))
			{
				root.Add(new NestedClassContainer());
				this.rowCounts[28] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(29))
			{
				root.Add(new Node29());
				this.rowCounts[29] = this.reader.ReadInt32();
			}

			// Numbering jumps from 29 to 32: tables 30 and 31 are never tested and consume no
			// bytes, and their slots stay 0 whatever HasTable would report for them.
			if (this.tables.HasTable(32))
			{
				root.Add(new AssemblyTable());
				this.rowCounts[32] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(33))
			{
				root.Add(new MethodContainer());
				this.rowCounts[33] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(34))
			{
				root.Add(new FieldContainer());
				this.rowCounts[34] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(35))
			{
				root.Add(new EventContainer());
				this.rowCounts[35] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(36))
			{
				root.Add(new ParamContainer());
				this.rowCounts[36] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(37))
			{
				root.Add(new PropertyContainer());
				this.rowCounts[37] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(38))
			{
				root.Add(new EventMapContainer());
				this.rowCounts[38] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(39))
			{
				root.Add(new Node39());
				this.rowCounts[39] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(40))
			{
				root.Add(new Node40());
				this.rowCounts[40] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(41))
			{
				root.Add(new Node41());
				this.rowCounts[41] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(42))
			{
				root.Add(new FieldRvaContainer());
				this.rowCounts[42] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(43))
			{
				root.Add(new Node43());
				this.rowCounts[43] = this.reader.ReadInt32();
			}

			if (this.tables.HasTable(44))
			{
				// This is the last count read. Afterwards the reader sits at 24 plus 4 bytes per
				// present table, for example 24 + 4 × 10 = 64 when ten tables are present.
				root.Add(new MethodSpecContainer());
				this.rowCounts[44] = this.reader.ReadInt32();
			}

			// The check runs only after every count has been read. Bad counts are rejected before
			// any Visit method sizes a RowCollection from them. The loop covers all 45 slots, including
			// zeros left for absent tables, and zeros always pass.
			for (int index = 0; index < this.rowCounts.Length; index++)
			{
				// The upper bound compares a row count with the stream's length in bytes. With a
				// 1000-byte stream a count of 1000 passes, while 1001 or -1 throws.
				if (this.rowCounts[index] < 0 || this.rowCounts[index] > this.tables.Data.Length)
				{
					// By this point root already holds the new nodes, and rowCounts still keeps
					// every value read, including the rejected one.
					throw new System.BadImageFormatException("Invalid metadata table row count.");
				}
			}
		}

		/// <summary>
		/// Each Visit method builds a list presized to the count from VisitTableCollection and fills it with
		/// that many new, empty rows. Each relies on VisitTableCollection having run first. If it has not, the
		/// count is 0 and the list stays empty.
		/// </summary>
		public override void VisitAssemblyTable(AssemblyTable node)
		{
			// Reading the stored slot instead of the reader means no Visit method moves the reader
			// position.
			int count = this.rowCounts[32];
			// A fresh collection replaces whatever Rows held, so visiting the same node twice
			// discards the earlier rows and builds new ones.
			node.Rows = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				// With a count of 3, three separate AssemblyDefRow objects are added in order.
				node.Rows.Add(new AssemblyDefRow());
			}
		}

		/// <summary>
		/// Unlike VisitAssemblyTable, this and every later Visit method fill Items rather than
		/// Rows.
		/// </summary>
		public override void VisitNode34(FieldContainer node)
		{
			int count = this.rowCounts[34];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				// Each method's row type is fixed; this container receives AssemblyOsRow objects,
				// one for each unit of the count in slot 34.
				node.Items.Add(new AssemblyOsRow());
			}
		}

		public override void VisitNode33(MethodContainer node)
		{
			int count = this.rowCounts[33];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ModuleRow());
			}
		}

		public override void VisitNode35(EventContainer node)
		{
			int count = this.rowCounts[35];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new MethodRow());
			}
		}

		public override void VisitNode37(PropertyContainer node)
		{
			int count = this.rowCounts[37];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new TypeRow());
			}
		}

		public override void VisitNode36(ParamContainer node)
		{
			int count = this.rowCounts[36];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ParamRow());
			}
		}

		/// <summary>
		/// From here the methods are not in index order, but each reads the slot matching the
		/// number in its name.
		/// </summary>
		public override void VisitNode15(Node15 node)
		{
			int count = this.rowCounts[15];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new EventRow());
			}
		}

		public override void VisitNode11(Node11 node)
		{
			int count = this.rowCounts[11];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new PropertyRow());
			}
		}

		public override void VisitNode12(Node12 node)
		{
			int count = this.rowCounts[12];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ConstantRow());
			}
		}

		public override void VisitNode14(Node14 node)
		{
			int count = this.rowCounts[14];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new AssemblyRow());
			}
		}

		public override void VisitNode20(Node20 node)
		{
			int count = this.rowCounts[20];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new InterfaceRow());
			}
		}

		public override void VisitNode18(Node18 node)
		{
			int count = this.rowCounts[18];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ExportRow());
			}
		}

		public override void VisitNode19(Node19 node)
		{
			int count = this.rowCounts[19];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new FileRow());
			}
		}

		public override void VisitNode39(Node39 node)
		{
			int count = this.rowCounts[39];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ResourceRow());
			}
		}

		/// <summary>
		/// A count of 5 stored for slot 4 yields five ModuleRefRow objects.
		/// </summary>
		public override void VisitNode4(Node4 node)
		{
			int count = this.rowCounts[4];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ModuleRefRow());
			}
		}

		public override void VisitNode16(Node16 node)
		{
			int count = this.rowCounts[16];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new MemberRefRow());
			}
		}

		public override void VisitNode13(Node13 node)
		{
			int count = this.rowCounts[13];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new MethodImplRow());
			}
		}

		public override void VisitNode3(Node3 node)
		{
			int count = this.rowCounts[3];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new FieldRow());
			}
		}

		public override void VisitNode29(Node29 node)
		{
			int count = this.rowCounts[29];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new StandAloneSigRow());
			}
		}

		/// <summary>
		/// Slot 38 is one of the named-container cases; its rows are EventMapRow objects.
		/// </summary>
		public override void VisitNode38(EventMapContainer node)
		{
			int count = this.rowCounts[38];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new EventMapRow());
			}
		}

		/// <summary>
		/// Slot 42 fills a FieldRvaContainer with GenericParamRow objects, while slot 26 further
		/// down uses FieldRvaRow.
		/// </summary>
		public override void VisitNode42(FieldRvaContainer node)
		{
			int count = this.rowCounts[42];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new GenericParamRow());
			}
		}

		public override void VisitNode44(MethodSpecContainer node)
		{
			int count = this.rowCounts[44];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new MethodSpecRow());
			}
		}

		/// <summary>
		/// A count of 0 here, whether it was read as 0 or left unread because HasTable(28) was
		/// false, leaves Items empty but not null.
		/// </summary>
		public override void VisitNode28(NestedClassContainer node)
		{
			int count = this.rowCounts[28];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new NestedRow());
			}
		}

		public override void VisitNode9(Node9 node)
		{
			int count = this.rowCounts[9];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new BlobRow());
			}
		}

		public override void VisitNode40(Node40 node)
		{
			int count = this.rowCounts[40];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new PropertyMapRow());
			}
		}

		public override void VisitNode10(Node10 node)
		{
			int count = this.rowCounts[10];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ImplMapRow());
			}
		}

		public override void VisitNode6(Node6 node)
		{
			int count = this.rowCounts[6];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new DeclSecurityRow());
			}
		}

		/// <summary>
		/// Counts reach this loop within 0 to the stream length only when VisitTableCollection
		/// finished without throwing; the range is not checked again here.
		/// </summary>
		public override void VisitNode25(Node25 node)
		{
			int count = this.rowCounts[25];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new StringRow());
			}
		}

		public override void VisitNode5(Node5 node)
		{
			int count = this.rowCounts[5];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new GuidRow());
			}
		}

		public override void VisitNode24(Node24 node)
		{
			int count = this.rowCounts[24];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new CustomAttrRow());
			}
		}

		public override void VisitNode43(Node43 node)
		{
			int count = this.rowCounts[43];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new UserStringRow());
			}
		}

		/// <summary>
		/// Slot 0 holds the first count VisitTableCollection reads, taken straight from byte 24
		/// when that table is present; its rows are TypeSpecRow objects.
		/// </summary>
		public override void VisitNode0(Node0 node)
		{
			int count = this.rowCounts[0];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new TypeSpecRow());
			}
		}

		public override void VisitNode26(Node26 node)
		{
			int count = this.rowCounts[26];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new FieldRvaRow());
			}
		}

		public override void VisitNode41(Node41 node)
		{
			int count = this.rowCounts[41];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new AssemblyRefRow());
			}
		}

		public override void VisitNode8(Node8 node)
		{
			int count = this.rowCounts[8];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new FileRefRow());
			}
		}

		public override void VisitNode7(Node7 node)
		{
			int count = this.rowCounts[7];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ExportedTypeRow());
			}
		}

		public override void VisitNode23(Node23 node)
		{
			int count = this.rowCounts[23];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ManifestRow());
			}
		}

		public override void VisitNode21(Node21 node)
		{
			int count = this.rowCounts[21];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new SignatureRow());
			}
		}

		public override void VisitNode22(Node22 node)
		{
			int count = this.rowCounts[22];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new ConstantBlobRow());
			}
		}

		public override void VisitNode17(Node17 node)
		{
			int count = this.rowCounts[17];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new LocalRow());
			}
		}

		public override void VisitNode2(Node2 node)
		{
			int count = this.rowCounts[2];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new GenericConstraintRow());
			}
		}

		public override void VisitNode1(Node1 node)
		{
			int count = this.rowCounts[1];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new MethodDebugRow());
			}
		}

		/// <summary>
		/// This is the last override, and no Visit method exists for slots 30 and 31, matching
		/// their absence from VisitTableCollection.
		/// </summary>
		public override void VisitNode27(Node27 node)
		{
			int count = this.rowCounts[27];
			node.Items = new RowCollection(count);
			for (int index = 0; index < count; index++)
			{
				node.Items.Add(new TableRow());
			}
		}
	}

	/// <summary>
	/// Base for visitors over the table node tree. Every Visit method does nothing by default, so a
	/// subclass overrides only the nodes it handles. Only GetRowVisitor must be supplied.
	/// </summary>
	public abstract class NodeVisitorBase : TableVisitor
	{
		/// <summary>
		/// Each concrete subclass must supply a RowVisitor; BinaryNodeVisitor answers with its
		/// single NodeReader.
		/// </summary>
		public abstract RowVisitor GetRowVisitor();

		/// <summary>
		/// BinaryNodeVisitor overrides this to create nodes and read counts. A subclass that does
		/// not override it leaves root unchanged.
		/// </summary>
		public virtual void VisitTableCollection(TableCollection root)
		{
		}

		/// <summary>
		/// Each parameter type here must match the override in BinaryNodeVisitor, for example
		/// VisitNode34 takes FieldContainer, so changing a node type means changing both
		/// signatures.
		/// </summary>
		public virtual void VisitAssemblyTable(AssemblyTable node)
		{
		}

		public virtual void VisitNode34(FieldContainer node)
		{
		}

		public virtual void VisitNode33(MethodContainer node)
		{
		}

		public virtual void VisitNode35(EventContainer node)
		{
		}

		public virtual void VisitNode37(PropertyContainer node)
		{
		}

		public virtual void VisitNode36(ParamContainer node)
		{
		}

		public virtual void VisitNode15(Node15 node)
		{
		}

		public virtual void VisitNode11(Node11 node)
		{
		}

		public virtual void VisitNode12(Node12 node)
		{
		}

		public virtual void VisitNode14(Node14 node)
		{
		}

		public virtual void VisitNode20(Node20 node)
		{
		}

		public virtual void VisitNode18(Node18 node)
		{
		}

		public virtual void VisitNode19(Node19 node)
		{
		}

		public virtual void VisitNode39(Node39 node)
		{
		}

		public virtual void VisitNode4(Node4 node)
		{
		}

		public virtual void VisitNode16(Node16 node)
		{
		}

		public virtual void VisitNode13(Node13 node)
		{
		}

		public virtual void VisitNode3(Node3 node)
		{
		}

		public virtual void VisitNode29(Node29 node)
		{
		}

		public virtual void VisitNode38(EventMapContainer node)
		{
		}

		public virtual void VisitNode42(FieldRvaContainer node)
		{
		}

		public virtual void VisitNode44(MethodSpecContainer node)
		{
		}

		/// <summary>
		/// Slot 28's hook takes NestedClassContainer, the same type VisitTableCollection adds at
		/// that index.
		/// </summary>
		public virtual void VisitNode28(NestedClassContainer node)
		{
		}

		public virtual void VisitNode9(Node9 node)
		{
		}

		public virtual void VisitNode40(Node40 node)
		{
		}

		public virtual void VisitNode10(Node10 node)
		{
		}

		public virtual void VisitNode6(Node6 node)
		{
		}

		public virtual void VisitNode25(Node25 node)
		{
		}

		public virtual void VisitNode5(Node5 node)
		{
		}

		public virtual void VisitNode24(Node24 node)
		{
		}

		public virtual void VisitNode43(Node43 node)
		{
		}

		public virtual void VisitNode0(Node0 node)
		{
		}

		public virtual void VisitNode26(Node26 node)
		{
		}

		public virtual void VisitNode41(Node41 node)
		{
		}

		public virtual void VisitNode8(Node8 node)
		{
		}

		public virtual void VisitNode7(Node7 node)
		{
		}

		public virtual void VisitNode23(Node23 node)
		{
		}

		public virtual void VisitNode21(Node21 node)
		{
		}

		public virtual void VisitNode22(Node22 node)
		{
		}

		public virtual void VisitNode17(Node17 node)
		{
		}

		public virtual void VisitNode2(Node2 node)
		{
		}

		public virtual void VisitNode1(Node1 node)
		{
		}

		public virtual void VisitNode27(Node27 node)
		{
		}

		/// <summary>
		/// BinaryNodeVisitor does not override this, so for that visitor the end of a visit runs
		/// only this empty body.
		/// </summary>
		public virtual void EndVisitTableCollection(TableCollection root)
		{
		}

		/// <summary>
		/// Being protected, it is reached only through subclass constructors; it sets no state, and
		/// NodeVisitorBase declares no fields of its own.
		/// </summary>
		protected NodeVisitorBase()
		{
		}
	}
}
