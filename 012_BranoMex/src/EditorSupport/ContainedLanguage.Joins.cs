// The model's names as ContainedLanguage (an event handler's argument type) reads them, the same
// mapping 010 uses: ᄖ MethodList, ᄔ TypeFindMethodsMask, ᅓ EventProcKind, ᄢ IParameterizedMember,
// ᄠ ParameterSymbol, ڇ Helpers.
global using ᄖ = CoreModel.MethodList;
global using ᄔ = CoreModel.TypeFindMethodsMask;
global using ᅓ = CoreModel.EventProcKind;
global using ᄢ = CoreModel.IParameterizedMember;
global using ᄠ = CoreModel.ParameterSymbol;
global using ڇ = CoreModel.Helpers;

namespace EditorSupport
{
    /// <summary>The model's obfuscated member names ContainedLanguage reads (ᇡ GetParameter, ৼ Type, ڣ ToUpperFast, ለ IsLoaded, ቑ HasChanged, ቒ the Text setter).</summary>
    public static class ContainedLanguageJoins
    {
        extension(CoreModel.IParameterizedMember member)
        {
            /// <summary>The parameter at index (GetParameter).</summary>
            public CoreModel.ParameterSymbol ᇡ(int index) { return member.GetParameter(index); }
        }

        extension(CoreModel.Helpers)
        {
            /// <summary>The name upper-cased as lookups key it (ToUpperFast).</summary>
            public static string ڣ(string value) { return CoreModel.Helpers.ToUpperFast(value); }
        }

        extension(ParseTree.CodeDocument document)
        {
            /// <summary>Whether the document has been parsed once (IsLoaded).</summary>
            public bool ለ { get { return document.IsLoaded; } }

            /// <summary>Whether a parse came in since the reader last cleared it (HasChanged); the page clears it as it takes the tree over.</summary>
            public bool ቑ { get { return document.HasChanged; } set { document.HasChanged = value; } }

            /// <summary>Replaces the document's text and schedules its parse (Text).</summary>
            public void ቒ(string text) { document.Text = text; }
        }

        extension(CoreModel.ParameterSymbol parameter)
        {
            /// <summary>The declared type (Type).</summary>
            public CoreModel.TypeReference ৼ { get { return parameter.Type; } }
        }
    }
}
