/*
 * Holds the tables of a TablesStream in an array slot per table id and exposes them as a
 * non-generic collection. Count, CopyTo, enumeration and Accept all go through GetTables.
 * GetTables builds a fresh ArrayList in ascending id order on every call, so each of these scans
 * all slots and works on a snapshot that later Add or Remove calls do not change. Accept brackets
 * the tables' own visits between VisitTableCollection and EndVisitTableCollection.
 */
namespace Binary
{
    using System;
    using System.Collections;

    /// <summary>
    /// A fixed 45-slot store keyed by each table's Id. Empty slots are null and are skipped
    /// by Count, CopyTo and enumeration.
    /// </summary>
    public class TableCollection : TableNode, IEnumerable, ICollection
    {
        private TablesStream fOwner;

        public IMetadataTable this[Int32 aIndex]
        {
            // An unfilled id returns null, and an index outside 0 to 44 throws
            // IndexOutOfRangeException.
            get { return this.fTables[aIndex]; }
            set { this.fTables[aIndex] = value; }
        }

        public Int32 Count
        {
            get { return this.GetTables().Count; }
        }

        public Boolean IsSynchronized
        {
            get { return false; }
        }

        public Object SyncRoot
        {
            get { return this; }
        }

        public TablesStream Owner
        {
            get { return this.fOwner; }
        }

        private IMetadataTable[] fTables = new IMetadataTable[45];

        internal TableCollection(TablesStream aOwner)
        {
            this.fOwner = aOwner;
        }

        /// <summary>
        /// A table already held at the same Id is replaced.
        /// </summary>
        internal void Add(IMetadataTable aTable)
        {
            // The table's own Id picks the slot, so an Id outside 0 to 44 throws
            // IndexOutOfRangeException.
            this.fTables[aTable.Id] = aTable;
        }

        public Boolean Contains(IMetadataTable aTable)
        {
            // Only tests whether the slot for aTable's Id is filled, not whether it holds this
            // same instance.
            return this.fTables[aTable.Id] != null;
        }

        internal void Remove(IMetadataTable aTable)
        {
            // Clears the slot for aTable's Id, whichever table occupies it.
            this.fTables[aTable.Id] = null;
        }

        public void CopyTo(Array aArray, Int32 aIndex)
        {
            this.GetTables().CopyTo(aArray, aIndex);
        }

        internal IList GetTables()
        {
            IList lResult = new ArrayList();
            for (int i = 0; i < this.fTables.Length; i++)
            {
                IMetadataTable lTable = this.fTables[i];
                if (lTable != null)
                    lResult.Add(lTable);
            }
            return lResult;
        }

        public IEnumerator GetEnumerator()
        {
            return this.GetTables().GetEnumerator();
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitTableCollection(this);
            foreach (IMetadataTable lTable in this.GetTables())
                lTable.Accept(aVisitor);
            aVisitor.EndVisitTableCollection(this);
        }
    }
}
