/*
 * Keeps an ordered list of project references, loading one ProjectReferenceItem per child node of
 * an XML node. Each reference is written back either into a new Reference element or through its
 * own Save. Lookups compare by reference identity, not by content.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;
using Project.References;

namespace BranoMex.Prirara.Project {

  [ComVisible(false)]
  public class PriraraProjectReferenceCollection : CollectionBase {
    public const string ReferenceElementName = "Reference";

    public PriraraProjectReferenceCollection() {
    }

    /// <summary>
    /// Returns the position reported by List.Add.
    /// </summary>
    public int Add(IPriraraProjectReference reference) {
      return List.Add(reference);
    }

    /// <summary>
    /// Compares with ==, which for interface-typed values is reference identity; returns -1 when
    /// the reference is absent.
    /// </summary>
    public int FindReferenceIndex(IPriraraProjectReference reference) {
      for (int i = 0; i < List.Count; i++) {
        if (this[i] == reference) {
          return i;
        }
      }
      return -1;
    }

    public void InsertReference(int index, IPriraraProjectReference reference) {
      List.Insert(index, reference);
    }

    public void Remove(IPriraraProjectReference reference) {
      List.Remove(reference);
    }

    public IPriraraProjectReference FindReference(IPriraraProjectReference reference) {
      foreach (IPriraraProjectReference item in this) {
        if (item == reference) {
          return item;
        }
      }
      return null;
    }

    public bool Contains(IPriraraProjectReference reference) {
      return FindReference(reference) != null;
    }

    /// <summary>
    /// Every child node becomes an item, with no filtering by name or node type, and each is
    /// appended after any items already present.
    /// </summary>
    public void Load(XmlNode node, bool classicFormat) {
      for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling) {
        ProjectReferenceItem item = new ProjectReferenceItem();
        item.LoadAttributes(child, classicFormat);
        Add(item);
      }
    }

    /// <summary>
    /// Creates one Reference element per item in list order, passes it to SkipLoad, then appends it
    /// to node.
    /// </summary>
    public void SaveReferences(XmlNode node) {
      for (int i = 0; i < Count; i++) {
        XmlNode element = node.OwnerDocument.CreateElement(ReferenceElementName);
        this[i].SkipLoad(element);
        node.AppendChild(element);
      }
    }

    /// <summary>
    /// Each item writes itself into node under the given name.
    /// </summary>
    public void SaveReferencesTo(XmlNode node, string name) {
      for (int i = 0; i < Count; i++) {
        this[i].Save(node, name);
      }
    }

    public IPriraraProjectReference this[int index] {
      get { return (IPriraraProjectReference)List[index]; }
      set { List[index] = value; }
    }
  }
}
