/*
 * Keeps an ordered, typed list of PriraraProjectFile objects and a reference to the PriraraProject
 * given at construction. Load turns each child of an XML node into a new item bound to that
 * project and appends it. SaveFileNodes writes each item into its own File element, while
 * SaveMsBuildFiles lets every item write straight into one shared node. Lookups match by
 * reference, except FindByName, which relies on each item's CompareTo.
 */
namespace BranoMex.Prirara.Project
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Xml;

    [ComVisible(false)]
    public class PriraraProjectFileCollection : CollectionBase
    {
        public PriraraProjectFileCollection(PriraraProject project) 
        {
            this.project = project;
        }

        public int Add(PriraraProjectFile file)
        {
            return List.Add((object) file);
        }

        /// <summary>
        /// Linear scan from index 0 that returns the first match or -1 when the file is absent.
        /// </summary>
        public int IndexOf(PriraraProjectFile file) 
        {
            for (int i = 0; i < List.Count; i++)
                if (this[i] == file)
                    return i;
            
            return -1;
        }

        public void Insert(int index, PriraraProjectFile file)
        {
            List.Insert(index, (object) file);
        }

        public void Remove(PriraraProjectFile file)
        {
            List.Remove((object) file);
        }

        /// <summary>
        /// Casting both sides to object forces a reference comparison, so only the very same
        /// instance is found, and Contains inherits that rule.
        /// </summary>
        public PriraraProjectFile Find(PriraraProjectFile file) 
        {
            foreach (PriraraProjectFile item in this)
                if ((object) item == (object) file)
                    return item;
            
            return null;
        }

        public bool Contains(PriraraProjectFile file)
        {
            return (Find(file) != null);
        }

        /// <summary>
        /// Every child node becomes an item, and the file flag is passed through unchanged. Items
        /// are appended, so entries already in the collection stay.
        /// </summary>
        public void Load(XmlNode node, bool file) 
        {
            for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling) 
            {
                PriraraProjectFile item = new PriraraProjectFile(project);
                item.Load(child, file);
                this.Add(item);
            }
        }

        /// <summary>
        /// The node must belong to a document, because its OwnerDocument creates the File elements.
        /// These are appended in collection order.
        /// </summary>
        public void SaveFileNodes(XmlNode node) 
        {
            for (int index = 0; index < Count; index++) 
            {
                XmlNode child = node.OwnerDocument.CreateElement(FileNodeName);
                this[index].SaveXml(child);
                node.AppendChild(child);
            }
        }

        /// <summary>
        /// No wrapper element is created here; each item writes directly into node.
        /// </summary>
        public void SaveMsBuildFiles(XmlNode node) 
        {
            for (int index = 0; index < Count; index++) 
            {
                this[index].SaveMsBuild(node);
            }
        }

        /// <summary>
        /// Other .NET languages see this indexer under the name ItemProp instead of Item.
        /// </summary>
        [IndexerName("ItemProp")]
        public PriraraProjectFile this[int index] 
        {
            get
            {
                return (PriraraProjectFile) List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Returns the first item whose CompareTo(name) gives 0, or null when nothing matches or
        /// the list is empty.
        /// </summary>
        public PriraraProjectFile FindByName(string name) {

            for (int i = 0; i < Count; i++) 
            {
                PriraraProjectFile item = this[i];
                if (item.CompareTo(name) == 0) 
                {
                    return item;
                }
            }
            return null;
        }

        public const string FileNodeName = "File";
        private PriraraProject project;
    }
}
