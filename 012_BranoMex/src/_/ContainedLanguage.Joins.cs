// The model's names as ContainedLanguage (an event handler's argument type) reads them, the same
// mapping 010 uses: ᄖ MethodList, ᄔ TypeFindMethodsMask, ᅓ EventProcKind, ᄢ IParameterizedMember,
// ᄠ ParameterSymbol, ڇ Helpers.
global using ᄖ = ڄ.MethodList;
global using ᄔ = ڄ.TypeFindMethodsMask;
global using ᅓ = ڄ.EventProcKind;
global using ᄢ = ڄ.IParameterizedMember;
global using ᄠ = ڄ.ParameterSymbol;
global using ڇ = ڄ.Helpers;

namespace ۍ
{
    /// <summary>The model's obfuscated member names ContainedLanguage reads (ᇡ GetParameter, ৼ Type, ڣ ToUpperFast, ለ IsLoaded, ቑ HasChanged, ቒ the Text setter).</summary>
    public static class ContainedLanguageJoins
    {
        extension(ڄ.IParameterizedMember member)
        {
            /// <summary>The parameter at index (GetParameter).</summary>
            public ڄ.ParameterSymbol ᇡ(int index) { return member.GetParameter(index); }
        }

        extension(ڄ.Helpers)
        {
            /// <summary>The name upper-cased as lookups key it (ToUpperFast).</summary>
            public static string ڣ(string value) { return ڄ.Helpers.ToUpperFast(value); }
        }

        extension(b.CodeDocument document)
        {
            /// <summary>Whether the document has been parsed once (IsLoaded).</summary>
            public bool ለ { get { return document.IsLoaded; } }

            /// <summary>Whether a parse came in since the reader last cleared it (HasChanged); the page clears it as it takes the tree over.</summary>
            public bool ቑ { get { return document.HasChanged; } set { document.HasChanged = value; } }

            /// <summary>Replaces the document's text and schedules its parse (Text).</summary>
            public void ቒ(string text) { document.Text = text; }
        }

        extension(ڄ.ParameterSymbol parameter)
        {
            /// <summary>The declared type (Type).</summary>
            public ڄ.TypeReference ৼ { get { return parameter.Type; } }
        }
    }
}
