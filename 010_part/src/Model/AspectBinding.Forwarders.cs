namespace CoreModel
{
    // AspectBinding's (CompilerHost's) names for what the model and the engine hold.

    public partial class Engine
    {
        /// <summary>Whether {$...} are read as directives (the scanner's IncludeDirectives); CompilerHost's type-name parser clears it.</summary>
        public bool ParseDirectives { get { return scanner.IncludeDirectives; } set { scanner.IncludeDirectives = value; } }

        /// <summary>Whether identifiers may hold letters beyond ASCII (the scanner's AllowUnicode).</summary>
        public bool AllowUnicode { get { return scanner.AllowUnicode; } set { scanner.AllowUnicode = value; } }

        /// <summary>The language extensions (the scanner's AllowExtensions: += and -=).</summary>
        public bool AllowExtendedSyntax { get { return scanner.AllowExtensions; } set { scanner.AllowExtensions = value; } }
    }

    public partial class ParameterSymbol
    {
        /// <summary>The member whose parameter list holds a source parameter (its list's host), as the aspect wrappers' cache hashes it; null when not known.</summary>
        public CodeModel.ModelElement DeclaringMember
        {
            get
            {
                CodeModel.SymbolDefinition symbol = this as CodeModel.SymbolDefinition;
                return symbol == null ? null : symbol.Owner as CodeModel.ModelElement;
            }
        }
    }

    public partial class AspectDeclaration
    {
        /// <summary>The declaration's number, which the aspect wrappers' cache hashes it by.</summary>
        public int Index { get; set; }
    }
}
