/*
 * Presents a method or constructor from the Prirara code model to Visual Studio automation as a
 * CodeFunction. The wrapped item lives in m_Method, set either directly by the ElementKey
 * constructor or by Initialize, which the base constructor runs and which reads
 * MemberInfo.OriginalItem. Modifiers, return type, parameters and overload status are read from
 * that item on demand. Source positions exist only when it is a MetadataMethod; they come from its
 * CodeContext syntax node, converted to TextPoints. The name, type, MustImplement, CanOverride and
 * OverrideKind setters call NotSupported.
 */
namespace BranoMex.Prirara.VisualStudio;

using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using BranoMex.Prirara.CodeModel;
using Metadata;
using SyntaxTree;
using Design;
using BranoMex.Prirara.VisualStudio.CodeModel;
using MetadataMethod = CodeCompletion.MethodElement; // a method declared in source; its CodeContext is the implementation node
using IIndexedElement = CodeCompletion.MethodElement;
using BodyNode = ParseTree.DeclarationList;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal class CodeMethodElement : MemberElementBase, IIndexedLookup, CodeFunction, CodeFunction2, BranoMex.Prirara.VisualStudio.FileCodeModel.IPriraraMethodCodeElement
{
    /// <summary>
    /// Built on the first Parameters read and reused afterwards, so every later read returns the
    /// same collection object.
    /// </summary>
    private ParameterCollection m_CodeElements;
    /// <summary>
    /// The wrapped code-model item; most getters cast it to the interface they need, so one of the
    /// two constructor paths must set it before any property is read.
    /// </summary>
    private ElementKey m_Method;
    private void SetType(CodeTypeRef value)
    {
        NotSupported("MethodElement.SetType");
    }
    private CodeTypeRef GetType()
    {
        // A new TypeReferenceElement is built on each read, from the ReturnType of m_Method viewed
        // as an IBlockElement.
        return new TypeReferenceElement(Model, this, ((IBlockElement)m_Method).ReturnType.Type);
    }
    private CodeElements GetParameters()
    {
        if (m_CodeElements == null)
            m_CodeElements = new ParameterCollection(Model, this, m_Method);
        return m_CodeElements;
    }
    private CodeElements GetOverloads()
    {
        CodeElements lOverloads = null;
        return lOverloads;
    }
    private void SetMustImplement(bool value)
    {
        NotSupported("MethodElement.SetMustImplement");
    }
    private bool GetMustImplement()
    {
        // MustImplement is reported straight from IsAbstract.
        return m_Method.IsAbstract;
    }
    private bool GetIsOverloaded()
    {
        // Collects methods of every accessibility with this name from the owner, and a count of 1
        // is taken as the method alone. With Run() beside Run(int), the count is 2 and the result
        // is true.
        MethodList lMethods = new MethodList();
        ((IOwnedElement)m_Method).Owner.GetMethods(AccessibilityKind.All, ((INamedElement)m_Method).Name, lMethods);
        return lMethods.Count > 1;
    }
    private void SetCanOverride(bool value)
    {
        NotSupported("MethodElement.SetCanOverride");
    }
    private bool GetCanOverride()
    {
        // A method that is virtual but also final, such as a sealed override, reports false.
        return m_Method.IsVirtual && !m_Method.IsFinal;
    }
    private CodeElements GetAttributes()
    {
        return new AttributeCollection(Model, this, this);
    }
    private void SetOverrideKind(vsCMOverrideKind value)
    {
        NotSupported("MethodElement.SetOverrideKind");
    }
    private vsCMOverrideKind GetOverrideKind()
    {
        // The checks run in this order and the first match wins. A sealed override reports Sealed,
        // not Override, and an override that is also flagged virtual reports Override.
        if (m_Method.IsFinal)
            return vsCMOverrideKind.vsCMOverrideKindSealed;
        if (m_Method.IsAbstract)
            return vsCMOverrideKind.vsCMOverrideKindAbstract;
        if (m_Method.IsOverride)
            return vsCMOverrideKind.vsCMOverrideKindOverride;
        if (m_Method.IsVirtual)
            return vsCMOverrideKind.vsCMOverrideKindVirtual;
        return vsCMOverrideKind.vsCMOverrideKindNone;
    }
    private bool GetIsGeneric()
    {
        return m_Method.GenericParameterCount > 0;
    }
    private bool GetHasImplementation()
    {
        return GetImplementationNode() != null;
    }
    private TextPoint GetImplementationStartPoint()
    {
        // Only an OxyFileCodeModel supplies the TextLines used to make points; under any other
        // model both implementation points are null.
        if (!(Model is OxyFileCodeModel)) return null;
        ClassMemberNode lNode = GetImplementationNode();
        TextPoint lPoint = null;
        if (lNode != null) {
            ((OxyFileCodeModel)Model).TextLines.CreateTextPoint(lNode.StartToken.StartLine, lNode.StartToken.StartColumn, out object o);
            // CreateTextPoint hands the point back through an out object, which is then cast to
            // TextPoint.
            lPoint = (TextPoint)o;
        }
        return lPoint;
    }
    private TextPoint GetImplementationEndPoint()
    {
        if (!(Model is OxyFileCodeModel)) return null;
        ClassMemberNode lNode = GetImplementationNode();
        TextPoint lPoint = null;
        if (lNode != null) {
            TextPosition lEnd = lNode.GetEndPoint();
            ((OxyFileCodeModel)Model).TextLines.CreateTextPoint(lEnd.Line, lEnd.Column, out object o);
            lPoint = (TextPoint)o;
        }
        return lPoint;
    }
    private ClassMemberNode GetImplementationNode()
    {
        ClassMemberNode lNode = null;
        // A node is returned only when m_Method is a MetadataMethod whose CodeContext is a
        // ClassMemberNode. In every other case HasImplementation is false and both implementation
        // points are null.
        if ((m_Method is MetadataMethod) && (((MetadataMethod)m_Method).CodeContext is ClassMemberNode))
            lNode = (ClassMemberNode)((MetadataMethod)m_Method).CodeContext;
        return lNode;
    }

    protected override string GetFullName()
    {
        // For a parent class named N.C and a method named Run this gives N.C.Run. Any other parent
        // gives {unknown}.Run, instead of the base class's cast of Parent to CodeElement.
        if (Parent is ClassElement)
            return string.Concat(((ClassElement)Parent).FullName, ".", Name);
        else
            return string.Concat("{unknown}.", Name);
    }
    protected override string GetName()
    {
        // Uses ShortName, not Name, of the wrapped item.
        return ((INamedElement)m_Method).ShortName;
    }
    protected override void SetName(string value)
    {
        NotSupported("MethodElement.SetName");
    }
    protected override void Initialize()
    {
        // Runs from the MemberElementBase constructor that takes an IMemberElement, after
        // MemberInfo is stored. The ElementKey constructor sets m_Method itself and never reaches
        // this.
        m_Method = (ElementKey)MemberInfo.OriginalItem;
    }

    protected override string GetXmlDoc()
    {
        return MonoPathProvider.GetDocForCodeElement(m_Method);
    }

    protected override TextPoint GetEndPoint() {
        TextPoint endPoint = null;
        // Spans the whole CodeContext node; an item that is not a MetadataMethod has no start or
        // end point.
        if (m_Method is MetadataMethod)
            endPoint = ToTextPoint(((SyntaxNode)((MetadataMethod)m_Method).CodeContext).GetEndPoint(true));
        return endPoint;
    }
    protected override TextPoint GetStartPoint()
    {
        TextPoint lPoint = null;
        if (m_Method is MetadataMethod)
            lPoint = ToTextPoint(((SyntaxNode)((MetadataMethod)m_Method).CodeContext).GetStartPoint());
        return lPoint;
    }

    public CodeMethodElement(OxyCodeElementManager aBase, object aParent, IMemberElement aElement) : base(aBase, aParent, aElement) { }
    /// <summary>
    /// This path leaves the base's member element unset, so MemberInfo is null for elements built
    /// this way.
    /// </summary>
    public CodeMethodElement(OxyCodeElementManager aBase, object aParent, ElementKey aItem) : base(aBase, aParent)
    {
        m_Method = aItem;
    }

    public CodeAttribute AddAttribute(string aName, string aValue, object aPosition)
    {
        CodeAttribute lAttribute = default;
        return lAttribute;
    }
    public CodeParameter AddParameter(string aName, object aTypeProp, object aPosition)
    {
        CodeParameter lParameter = default;
        return lParameter;
    }
    public void RemoveParameter(object aCodeParameter)
    {
    }
    public override TextPoint GetEndPoint(vsCMPart aPart)
    {
        TextPoint lPoint = null;
        if (m_Method is MetadataMethod) {
            // Only the body part is handled; any other part returns null.
            switch (aPart) {
                case vsCMPart.vsCMPartBody:
                    BodyNode lBody = ((MetadataMethod)m_Method).CodeContext.Body;
                    SyntaxNode lRange = lBody != null ? lBody.EndNode : null;
                    // With an end node, the body ends where that node ends; otherwise the position
                    // is derived from the begin node.
                    if (lRange != null)
                        lPoint = ToTextPoint(lBody.EndNode.GetEndPoint(false));
                    else if (lBody != null && lBody.BeginNode != null) {
                        TextPosition lStart = lBody.BeginNode.GetStartPoint();
                        // Reads the body's first child, so this fallback expects the body to hold
                        // at least one child.
                        TextPosition lTempPoint = ((SyntaxNode)lBody)[0].GetStartPoint();
                        if (lTempPoint.Line < lStart.Line - 1) {
                            lStart = lTempPoint;
                            ++lStart.Line;
                            lStart.Column += EditorOptions.LineBreakLength;
                        }
                        lPoint = ToTextPoint(lStart);
                    }
                    break;
            }
        }
        return lPoint;
    }
    public override TextPoint GetStartPoint(vsCMPart aPart)
    {
        TextPoint lPoint = null;
        if (m_Method is MetadataMethod)
        {
            switch (aPart)
            {
                case vsCMPart.vsCMPartBody:
                    BodyNode lBody = ((MetadataMethod)m_Method).CodeContext.Body;
                    // The body starts where its begin node starts; without a begin node the result
                    // is null.
                    SyntaxNode lRange = lBody != null ? lBody.BeginNode : null;
                    if (lRange != null)
                        lPoint = ToTextPoint(lBody.BeginNode.GetStartPoint());
                    break;
            }
        }
        return lPoint;
    }

    /// <summary>
    /// Forwards the lookup to the method's own attributes.
    /// </summary>
    public CoreModel.CustomAttribute GetEntry(int aIndex)
    {
        return m_Method.GetScope(aIndex);
    }

    public int Length
    {
        get
        {
            // Length pairs with GetEntry for IIndexedLookup and reports the attribute count of
            // m_Method as the number of entries.
            return m_Method.AttributeCount;
        }
    }
    public vsCMOverrideKind OverrideKind
    {
        get
        {
            return GetOverrideKind();
        }
        set
        {
            SetOverrideKind(value);
        }
    }

    public bool IsGeneric
    {
        get
        {
            return GetIsGeneric();
        }
    }

    public override bool IsExternal
    {
        get
        {
            // Taken from the owner of m_Method, not from Parent as the base class does.
            return ((IOwnedElement)m_Method).Owner.IsExternal;
        }
    }
    public override vsCMElement Kind
    {
        get
        {
            return vsCMElement.vsCMElementFunction;
        }
    }
    public CodeElements Attributes
    {
        get
        {
            // A fresh AttributeCollection is built on each read, with this element passed both as
            // parent and as source.
            return GetAttributes();
        }
    }

    public bool CanOverride
    {
        get
        {
            return GetCanOverride();
        }
        set
        {
            SetCanOverride(value);
        }
    }

    public vsCMFunction FunctionKind
    {
        get
        {
            // Fixed at Function, also for the wrappers MemberCollection builds for
            // MemberKind.Constructor.
            return vsCMFunction.vsCMFunctionFunction;
        }
    }

    public bool IsOverloaded
    {
        get
        {
            return GetIsOverloaded();
        }
    }

    public bool MustImplement
    {
        get
        {
            return GetMustImplement();
        }
        set
        {
            SetMustImplement(value);
        }
    }

    public CodeElements Overloads
    {
        get
        {
            return GetOverloads();
        }
    }

    public CodeElements Parameters
    {
        get
        {
            return GetParameters();
        }
    }

    public CodeTypeRef Type
    {
        get
        {
            return GetType();
        }
        set
        {
            SetType(value);
        }
    }

    public bool HasImplementation
    {
        get
        {
            return GetHasImplementation();
        }
    }

    public TextPoint ImplementationStartPoint
    {
        get
        {
            return GetImplementationStartPoint();
        }
    }

    public TextPoint ImplementationEndPoint
    {
        get
        {
            return GetImplementationEndPoint();
        }
    }

    public int ElementIndex
    {
        get
        {
            // Casts m_Method to the CodeCompletion.MethodElement alias, so reading this throws
            // InvalidCastException when the item is of another type.
            return ((IIndexedElement)m_Method).Index;
        }
    }
}
