/*
 * Base for member wrappers: stores the IMemberElement it is given and maps its visibility and
 * instance flag onto the Visual Studio Access and IsShared properties. The constructor that takes
 * a member stores it before calling the virtual Initialize, so overrides can read MemberInfo
 * there, but derived constructor bodies have not yet run at that point. The other constructor does
 * neither.
 */
namespace BranoMex.Prirara.VisualStudio;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EnvDTE;
using BranoMex.Prirara.CodeModel;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public abstract class MemberElementBase : CodeElementItem
{
    private IMemberElement m_MemberElement;
    private string GetString(int aFlags)
    {
        // The flags are ignored; the prototype is just the name.
        return Name;
    }
    private bool GetIsShared()
    {
        return !m_MemberElement.IsInstance;
    }
    private void SetAccess(vsCMAccess value)
    {
    }
    private vsCMAccess GetAccess()
    {
        // Assembly and Unit both map to project access; any unlisted visibility maps to default.
        switch (m_MemberElement.Visibility)
        {
            case PriraraMemberVisibility.Assembly:
                return vsCMAccess.vsCMAccessProject;
            case PriraraMemberVisibility.Unit:
                return vsCMAccess.vsCMAccessProject;
            case PriraraMemberVisibility.AssemblyOrProtected:
                return vsCMAccess.vsCMAccessAssemblyOrFamily;
            case PriraraMemberVisibility.Private:
                return vsCMAccess.vsCMAccessPrivate;
            case PriraraMemberVisibility.Protected:
                return vsCMAccess.vsCMAccessProtected;
            case PriraraMemberVisibility.Public:
                return vsCMAccess.vsCMAccessPublic;
            default:
                return vsCMAccess.vsCMAccessDefault;
        }
    }

    protected override string GetFullName()
    {
        // Casts Parent to CodeElement; a parent named N.C and a member named Run give N.C.Run.
        return ((CodeElement)Parent).FullName + "." + Name;
    }
    protected virtual void SetIsShared(bool aValue)
    {
    }
    protected virtual void Initialize()
    {
    }
    public MemberElementBase(OxyCodeElementManager aBase, object aParent) : base(aBase, aParent)
    {
    }
    public MemberElementBase(OxyCodeElementManager aBase, object aParent, IMemberElement aItem) : base(aBase, aParent)
    {
        m_MemberElement = aItem;
        Initialize();
    }

    protected IMemberElement MemberInfo
    {
        get
        {
            return m_MemberElement;
        }
    }

    public override bool IsExternal
    {
        get
        {
            return ((CodeElementItem)Parent).IsExternal;
        }
    }
    public override vsCMAccess Access
    {
        get
        {
            return GetAccess();
        }
        set
        {
            SetAccess(value);
        }
    }

    public bool IsShared
    {
        get
        {
            return GetIsShared();
        }
        set
        {
            // Goes to the virtual SetIsShared, which does nothing unless a derived class overrides
            // it.
            SetIsShared(value);
        }
    }

    public string get_Prototype(int aFlags)
    {
        return GetString(aFlags);
    }
}
