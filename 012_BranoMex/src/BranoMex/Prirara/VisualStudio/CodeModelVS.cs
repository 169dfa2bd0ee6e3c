/*
 * Exposes the members of a type or namespace to the Visual Studio code model. CodeContainerBase
 * builds a new MemberCollection on each Members read. The collection snapshots the parent's
 * members and nested classes when it is constructed, and maps an index first onto the members and
 * then onto the nested classes. With the VB-class flag set, the only members kept are source types
 * whose declaration name gives the same GetVBClassName result as the document's file name. Member
 * wrappers come from the model cache and are created and cached on a miss.
 */
namespace BranoMex.Prirara.VisualStudio;

using System.Collections.Generic;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;

using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using BranoMex.Prirara.CodeModel;
using Metadata;
using SyntaxTree;
using MetadataType = CodeCompletion.SourceTypeBase;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public abstract class CodeContainerBase : CodeTypeElement, ICodeContainer
{
    /// <summary>
    /// Passed to every MemberCollection built here and reported as IsFiltered.
    /// </summary>
    private bool m_IsVBClass;
    public CodeContainerBase(OxyCodeElementManager aBase, object aParent, INamespaceOrPseudoNamespace aItem, bool aIsVBClass) : base(aBase, aParent, aItem) {
        m_IsVBClass = aIsVBClass;
    }

    internal bool IsFiltered {
        get {
            return m_IsVBClass;
        }
    }

    public bool IsGeneric
    {
        get
        {
            return HasGenericParams;
        }
    }
    protected override CodeElements GetMembers()
    {
        // Nothing is cached here, so each call re-reads the parent's members.
        return new MemberCollection(Model, this, Symbol, m_IsVBClass);
    }

    private bool HasGenericParams {
        get {
            return Symbol.GenericParameterCount > 0;
        }
    }

    public CodeElementCollection Members
    {
        get
        {
            return (CodeElementCollection)GetMembers();
        }
    }
    public CodeElementCollection ElementCollection
    {
        get
        {
            return Members;
        }
    }
}

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class MemberCollection : CodeElementCollection
{
    private bool m_VBClass;
    private INamespaceOrPseudoNamespace m_ParentElement;
    private IMemberElement[] m_Members;
    private INamespaceOrPseudoNamespace[] m_NestedClasses;
    public MemberCollection(OxyCodeElementManager aBase, object aParent, INamespaceOrPseudoNamespace aParentElement, bool aIsVBClass) : base(aBase, aParent)
    {
        IMemberElement[] items = null;
        m_ParentElement = aParentElement;
        m_ParentElement.GetMembers(ref items);
        m_VBClass = aIsVBClass;
        if (aIsVBClass)
        {
            // The VB filter needs the model to be an OxyFileCodeModel; the cast throws otherwise.
            string className = BranoMex.Prirara.CodeModel.PriraraFileParser.GetVBClassName(((OxyFileCodeModel)Model).DocData.FileName);
            var lTypes = new List<IMemberElement>();
            if (items != null)
                foreach (IMemberElement item in items)
                {
                    bool add = false;
                    // In this mode, items whose OriginalItem is not a MetadataType are dropped. A
                    // type with no node or declaration passes a null name to GetVBClassName.
                    if (item.OriginalItem is MetadataType)
                    {
                        SyntaxNode lNode = ((MetadataType)item.OriginalItem).Node;
                        string lName = null;
                        if (lNode != null && lNode.Declaration != null)
                            lName = lNode.Declaration.Name;
                        add = BranoMex.Prirara.CodeModel.PriraraFileParser.GetVBClassName(lName) == className;
                    }
                    if (add)
                        lTypes.Add(item);
                }
            m_Members = lTypes.ToArray();
        }
        else
        {
            m_Members = items;
        }
        // Nested classes are read in both modes and are not filtered.
        m_NestedClasses = m_ParentElement.GetNestedClasses();
    }

    private int NamespacesAndClassesCount()
    {
        // A null array counts as zero, so 3 members and 2 nested classes give 5.
        int lCount = 0;
        if (m_Members != null)
            lCount += m_Members.Length;
        if (m_NestedClasses != null)
            lCount += m_NestedClasses.Length;
        return lCount;
    }
    protected override CodeElement GetItem(int aIndex)
    {
        CodeElement element;
        // m_Members can be null when the parent reports no members, so it then counts as empty.
        int lMemberCount = m_Members != null ? m_Members.Length : 0;
        // With 3 members, index 4 maps to nested class 1.
        if (aIndex < lMemberCount)
        {
            IMemberElement lItem = m_Members[aIndex];
            // The cache is keyed by the member, so separate collections hand out the same wrapper
            // for the same item.
            element = Model.GetCached<CodeElement>(lItem);
            if (element == null)
            {
                // Member kinds not listed here leave element null, and that null is not added to
                // the cache.
                switch (lItem.Kind)
                {
                    case MemberKind.Method:
                    case MemberKind.Constructor:
                        // Constructors share the method wrapper; each wrapper gets this
                        // collection's Parent, not the collection itself.
                        element = new CodeMethodElement(Model, Parent, lItem);
                        break;
                    case MemberKind.Event:
                        element = new CodeEventElement(Model, Parent, lItem);
                        break;
                    case MemberKind.Field:
                        element = new CodeVariableElement(Model, Parent, lItem);
                        break;
                    case MemberKind.Property:
                        element = new CodePropertyElement(Model, Parent, lItem);
                        break;
                }
                if (element != null)
                    Model.CachedElements.Add(lItem, (CodeModelItem)element);
            }
        }
        else
        {
            INamespaceOrPseudoNamespace lItem = m_NestedClasses[aIndex - lMemberCount];
            // Nested class elements are made by CreateElementFor and are not stored in
            // CachedElements here.
            element = CodeTypeElement.CreateElementFor(lItem, Model, m_VBClass, null);
        }
        return element;
    }

    public override int Count
    {
        get
        {
            return NamespacesAndClassesCount();
        }
    }
}
