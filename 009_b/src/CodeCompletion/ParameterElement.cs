/*
 * Wraps one name from a parsed parameter declaration as a code-completion parameter symbol. The
 * parameter's type and default constant are computed lazily through the provider, from the
 * declaration's syntax, the enclosing type and the document, and are cached in fields. Staleness
 * comes from the declaring type: when it is a source type marked invalid, the element reports
 * itself invalid. A cached parameter type that has become invalid is resolved again on the next
 * read. Name, passing mode and param-array status are read from the declaration on every access.
 */
namespace CodeCompletion {
    using BranoMex.Prirara.Compiler;
    using ParseTree;
using System;
using System.ComponentModel;

public class ParameterElement : ParameterSymbol, IOutdatable, IParameterElement, ICodeNode {
    // The declared type as the compiler's parameter reads it.
    public override CoreModel.TypeReference Type { get { return ParameterType; } }
    // The passing mode (var, out) as the compiler's parameter reads it: Kind.
    public override ParameterModifier Modifier { get { return Kind; } }

    private CodeCompletionProvider provider;
    private ParseTree.Parameter declaration;
    private TypeReference parameterType;
    private IConstant constantValue;
    private int index;
    private ICodeElement owner;
    private TypeReference declaringType;
    private CodeDocument document;
    private object tag;

    bool IOutdatable.CheckOutdated()
    {
        bool result = false;
        // Only a source-backed declaring type can go stale; any other type, or null, leaves the
        // element current.
        if (declaringType is SourceTypeBase) result = ((SourceTypeBase)declaringType).IsInvalid;
        return result;
    }

    /// <summary>
    /// The constant is evaluated once and then cached while it is non-null. A parameter with no
    /// initializer yields null every time, and a null result from evaluation is tried again on the
    /// next read.
    /// </summary>
    public IConstant ConstantValue
    {
        get
        {
            if (constantValue != null) return constantValue;
            if (declaration.Initializer == null) return null;
            // The initializer is evaluated with the declaring type as scope and the uses clauses
            // of the declaration's root, so names in the default value can be looked up against
            // both.
            SymbolContext context = new SymbolContext();
            context.Scope = declaringType;
            context.Uses = declaration.Root.Uses;
            constantValue = provider.EvaluateConstant(context, document, declaringType, declaration.Initializer);
            return constantValue;
        }
    }

    public ParameterModifier Kind
    {
        get
        {
            // The modifier token maps as follows: var gives Var and out gives Out; no modifier, or
            // any other token, gives None.
            ParameterModifier result = ParameterModifier.None;
            if (declaration.Modifier != null)
            {
                if (declaration.Modifier.Token.Kind == Tokens.TokenKind.Var) result = ParameterModifier.Var;
                else if (declaration.Modifier.Token.Kind == Tokens.TokenKind.Out) result = ParameterModifier.Out;
            }
            return result;
        }
    }

    public TypeReference ParameterType
    {
        get
        {
            // A cached source type that has since been invalidated is dropped, so the next step
            // resolves it again.
            if (parameterType is SourceTypeBase && ((SourceTypeBase)parameterType).IsInvalid) parameterType = null;
            // owner must be a Member or null here, or the cast throws; with the four-argument
            // constructor owner is null and no member is passed.
            if (parameterType == null) parameterType = provider.ResolveType((Member)owner, declaringType, document, declaration.TypeSpec);
            return parameterType;
        }
    }

    /// <summary>
    /// index picks which of the declaration's names this element stands for, since one declaration
    /// can list several names.
    /// </summary>
    public ParameterElement(ParseTree.Parameter declaration, CodeDocument document, int index, ICodeElement owner, TypeReference declaringType, CodeCompletionProvider provider)
    {
        this.declaration = declaration;
        this.provider = provider;
        this.owner = owner;
        this.index = index;
        this.declaringType = declaringType;
        this.document = document;
    }

    /// <summary>
    /// Same as the constructor above, but with index 0, the first name of the declaration.
    /// </summary>
    public ParameterElement(ParseTree.Parameter declaration, CodeDocument document, ICodeElement owner, TypeReference declaringType, CodeCompletionProvider provider)
    {
        this.declaration = declaration;
        this.owner = owner;
        this.provider = provider;
        this.index = 0;
        this.declaringType = declaringType;
        this.document = document;
    }

    /// <summary>
    /// Leaves owner null, so Owner returns null and the type is resolved with no member.
    /// </summary>
    public ParameterElement(ParseTree.Parameter declaration, CodeDocument document, TypeReference declaringType, CodeCompletionProvider provider)
    {
        this.declaration = declaration;
        this.provider = provider;
        this.index = 0;
        this.declaringType = declaringType;
        this.document = document;
    }

    public CoreModel.IAttributeInfo GetAttributeAt(int position)
    {
        return default(CoreModel.IAttributeInfo);
    }

    /// <summary>
    /// True either for a paramarray attribute on the declaration or for a params modifier token.
    /// </summary>
    public bool IsParamArray
    {
        get
        {
            if (declaration.Attributes.Find("paramarray") != null) return true;
            return declaration.Modifier != null && declaration.Modifier.Token.Kind == Tokens.TokenKind.Params;
        }
    }

    public object Tag
    {
        get
        {
            return tag;
        }
        set
        {
            tag = value;
        }
    }

    public TypeReference Definition
    {
        get
        {
            return ParameterType;
        }
    }

    public string FullName
    {
        get
        {
            return Definition.FullName;
        }
    }

    public EditorBrowsableState Visibility
    {
        get
        {
            return EditorBrowsableState.Always;
        }
    }

    public override ICodeNode Owner
    {
        get
        {
            return owner;
        }
    }

    public SyntaxNode Node
    {
        get
        {
            return declaration;
        }
    }

    public bool IsInvalid
    {
        get
        {
            return ((IOutdatable)this).CheckOutdated();
        }
    }

    /// <summary>The same as IsInvalid (the method element drops its parameters when one is stale).</summary>
    public bool IsStale
    {
        get { return IsInvalid; }
    }

    public string Documentation
    {
        get
        {
            return "";
        }
    }

    public string RawName
    {
        get
        {
            // This is the raw text of the name selected by index, which may still be escaped; Name
            // unescapes it.
            return declaration.Names[index].GetString(false);
        }
    }

    public override string Name
    {
        get
        {
            return Identifiers.Unescape(RawName);
        }
    }

    public int NameKey
    {
        get
        {
            // The hash is taken from the unescaped name and is recomputed on every read.
            return CoreModel.Helpers.GetStringHash(Name);
        }
    }

    public TypeReference DeclaringType
    {
        get
        {
            return declaringType;
        }
    }

    public CoreModel.Category Origin
    {
        get
        {
            return CoreModel.Category.Parameter;
        }
    }

    public ObsoleteAttribute Obsolete
    {
        get
        {
            return null;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return false;
        }
    }

    public Category Access
    {
        get
        {
            return Category.Parameter;
        }
    }

    public int Ordinal
    {
        get
        {
            return 0;
        }
    }

    public bool IsVisible
    {
        get
        {
            return true;
        }
    }

    // IParameter under this element's names: the modifier is Kind, the name hash NameKey.
    ParameterModifier IParameterElement.Modifier { get { return Kind; } }
    int IParameterElement.NameHash { get { return NameKey; } }
    /// <summary>
    /// This is the invariant upper-case form of the unescaped name.
    /// </summary>
    string IParameterElement.UpperName { get { return Name.ToUpperInvariant(); } }
}
}
