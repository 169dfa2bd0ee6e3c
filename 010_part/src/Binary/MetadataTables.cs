namespace Binary
{
    using System;

    // The metadata tables that BinaryNodeVisitor sizes, each in the slot of TablesStream given by
    // its Id, and the rows it fills them with. A table is visited first, then its rows with the
    // visitor's row visitor, as AssemblyTable is.
    public sealed class Node0 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 0; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode0(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node1 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 1; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode1(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node2 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 2; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode2(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node3 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 3; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode3(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node4 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 4; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode4(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node5 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 5; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode5(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node6 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 6; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode6(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node7 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 7; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode7(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node8 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 8; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode8(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node9 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 9; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode9(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node10 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 10; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode10(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node11 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 11; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode11(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node12 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 12; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode12(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node13 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 13; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode13(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node14 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 14; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode14(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node15 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 15; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode15(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node16 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 16; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode16(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node17 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 17; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode17(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node18 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 18; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode18(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node19 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 19; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode19(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node20 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 20; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode20(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node21 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 21; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode21(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node22 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 22; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode22(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node23 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 23; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode23(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node24 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 24; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode24(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node25 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 25; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode25(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node26 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 26; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode26(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node27 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 27; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode27(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class NestedClassContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 28; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode28(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node29 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 29; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode29(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class MethodContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 33; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode33(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class FieldContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 34; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode34(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class EventContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 35; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode35(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class ParamContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 36; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode36(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class PropertyContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 37; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode37(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class EventMapContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 38; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode38(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node39 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 39; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode39(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node40 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 40; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode40(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node41 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 41; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode41(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class FieldRvaContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 42; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode42(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class Node43 : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 43; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode43(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    public sealed class MethodSpecContainer : TableNode, IMetadataTable
    {
        public RowCollection Items;

        public Int32 Id
        {
            get { return 44; }
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitNode44(this);
            if (this.Items != null)
                this.Items.Accept(aVisitor.GetRowVisitor());
        }
    }
    // Row kinds. A table holds as many as its row count says; the columns are the ones the table
    // sorters (Compiler/Metadata/Comparers.cs) order rows by (a Parent is the owner's token, keyed by RowKeys).
    public class AssemblyDefRow : TableRow { }
    public class AssemblyOsRow : TableRow { }
    public class AssemblyRefRow : TableRow { public ushort Major; }
    public class AssemblyRow : TableRow { public Mono.Cecil.MetadataToken Parent; }
    public class BlobRow : TableRow { public uint Length; public Mono.Cecil.MetadataToken Data; }
    public class ConstantBlobRow : TableRow { }
    public class ConstantRow : TableRow { public Mono.Cecil.MetadataToken Parent; }
    public class CustomAttrRow : TableRow { public Mono.Cecil.MetadataToken Value; }
    public class DeclSecurityRow : TableRow { }
    public class EventMapRow : TableRow { }
    public class EventRow : TableRow { public uint Parent; }
    public class ExportRow : TableRow { }
    public class ExportedTypeRow : TableRow { }
    public class FieldRow : TableRow { }
    public class FieldRvaRow : TableRow { }
    public class FileRefRow : TableRow { }
    public class FileRow : TableRow { }
    public class GenericConstraintRow : TableRow { }
    public class GenericParamRow : TableRow { }
    public class GuidRow : TableRow { }
    public class ImplMapRow : TableRow { }
    public class InterfaceRow : TableRow { }
    public class LocalRow : TableRow { }
    public class ManifestRow : TableRow { }
    public class MemberRefRow : TableRow { public uint Name; }
    public class MethodDebugRow : TableRow { }
    public class MethodImplRow : TableRow { public Mono.Cecil.MetadataToken Parent; }
    public class MethodRow : TableRow { }
    public class MethodSpecRow : TableRow { }
    public class ModuleRefRow : TableRow { }
    public class ModuleRow : TableRow { }
    public class NestedRow : TableRow { public TableRow Inner; }
    public class ParamRow : TableRow { }
    public class PropertyMapRow : TableRow { }
    public class PropertyRow : TableRow { public Mono.Cecil.MetadataToken Parent; }
    public class ResourceRow : TableRow { }
    public class SignatureRow : TableRow { }
    public class StandAloneSigRow : TableRow { public uint Sig; }
    public class StringRow : TableRow { public uint Offset; }
    public class TypeRow : TableRow { }
    public class TypeSpecRow : TableRow { }
    public class UserStringRow : TableRow { }
}
