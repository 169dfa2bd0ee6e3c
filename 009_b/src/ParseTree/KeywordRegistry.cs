/*
 * Holds the compiler's fixed keyword table and a set of stateless helpers used around it. The
 * static constructor fills one shared KeywordTable before the class is first used, and the
 * Keywords property hands out that same instance; it is the only state the class keeps. The other
 * static methods stand alone. They translate scope kinds into display words and into Visibility
 * and AccessLevel values and back, strip quotes from string literals, build names for nested,
 * array and generic types, and decide from a property's or event's accessors whether it is static
 * or virtual.
 */
namespace ParseTree {
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;
    using CoreModel;

    /// <summary>
    /// Auto layout lets the runtime order instance fields, but the class declares only a static
    /// field, so no instance data is affected, and CharSet.Auto has no string fields to act on.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class KeywordRegistry {
        /// <summary>
        /// Set once by the static constructor and never reassigned in this class; Keywords returns
        /// this reference, so every caller shares one table.
        /// </summary>
        static KeywordTable keywords;
        /// <summary>
        /// Runs once, before any static member is first used, so Keywords never sees the table null
        /// or half filled. Each Add passes the upper-case word, its KeywordKind flags joined with
        /// |, an Operator, a KeywordSignatureKind and an array of signature texts. Most entries use
        /// Operator.None, KeywordSignatureKind.None and an empty array.
        /// </summary>
        static KeywordRegistry() {
            keywords = new KeywordTable();
            // Entries without signatures get a zero-length array rather than null, so code that
            // reads the signatures can loop over them without a null test.
            keywords.Add("ABSTRACT", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            // ADD and REMOVE carry only EventAccessor, and READ and WRITE only PropertyAccessor,
            // so none of these four has the Statement flag.
            keywords.Add("ADD", KeywordKind.EventAccessor, Operator.None, KeywordSignatureKind.None, new string[0]);
            // AND has the Operator flag alone, while OR, XOR, NOT, DIV, MOD, SHL, SHR, IN, IS, AS
            // and NEW pair Operator with Statement.
            keywords.Add("AND", KeywordKind.Operator, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("AS", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("ASSEMBLY", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("ASYNC", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("BEGIN", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("BREAK", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("CASE", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            // CHR is the only entry whose Operator is not None, and it gives one literal
            // signature: an Integer parameter c and a System.Char result.
            keywords.Add("CHR", KeywordKind.Statement, Operator.Chr, KeywordSignatureKind.None, new string[] { "chr(c : Integer) : System.Char" });
            keywords.Add("CLASS", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("CONST", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("CONSTRUCTOR", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("CONTINUE", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("CREATE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("DELEGATE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("DIV", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            // DO combines three flags, LoopBody, ForIndex and Statement, the most of any entry.
            keywords.Add("DO", KeywordKind.LoopBody | KeywordKind.ForIndex | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("DOWNTO", KeywordKind.ForRange | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("EACH", KeywordKind.ForEach | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("ELSE", KeywordKind.IfElse | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("EMPTY", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("END", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("ENSURE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("EVENT", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("EXCEPT", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            // EXIT is one of the two entries with a signature kind other than None; its two
            // signature texts come from the compiler's resource strings instead of literals, so
            // changing them means editing the resources.
            keywords.Add("EXIT", KeywordKind.Statement, Operator.None, KeywordSignatureKind.Exit, new string[] { BranoMex.Prirara.Compiler.Properties.Resources.ᨍ, BranoMex.Prirara.Compiler.Properties.Resources.ᨎ });
            keywords.Add("EXPORT", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("EXTERNAL", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            // FALSE, TRUE and NIL are the Literal entries, each also flagged Statement.
            keywords.Add("FALSE", KeywordKind.Literal | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("FINAL", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("FINALIZER", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("FINALLY", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("FOR", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("FORWARD", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("FROM", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("FUNCTION", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("FUTURE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("IF", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("IMPLEMENTATION", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("IMPLEMENTS", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("IN", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            // INDEX carries ForIndex without Statement, unlike DO, which also has ForIndex.
            keywords.Add("INDEX", KeywordKind.ForIndex, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("INHERITED", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("INTERFACE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("INVARIANTS", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("IS", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("LOCKED", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("LOCKING", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("LOOP", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("METHOD", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("MOD", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("MODULE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("NAMESPACE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("NEW", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("NIL", KeywordKind.Literal | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("NOT", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("NOTIFY", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("NULLABLE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("OF", KeywordKind.CaseOf | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("OLD", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("ON", KeywordKind.ExceptionHandler | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("OPERATOR", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("OR", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("OUT", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("OVERRIDE", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("PARAMS", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("PARTIAL", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("PINNED", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("PRIVATE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("PROCEDURE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("PROPERTY", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("PROTECTED", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("PUBLIC", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("RAISE", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("READ", KeywordKind.PropertyAccessor, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("READONLY", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("RECORD", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("REINTRODUCE", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("REMOVE", KeywordKind.EventAccessor, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("REPEAT", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("REQUIRE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("RESULT", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("SEQUENCE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("SEALED", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("SELF", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("SET", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("SHL", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("SHR", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("THEN", KeywordKind.IfThen | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("TO", KeywordKind.ForRange | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("TRUE", KeywordKind.Literal | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("TRY", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("TYPE", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("UNIT", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("UNSAFE", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("UNTIL", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("USES", KeywordKind.Declaration, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("USING", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("VAR", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("VIRTUAL", KeywordKind.Modifier, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("WHILE", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("WHERE", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("WITH", KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("WRITE", KeywordKind.PropertyAccessor, Operator.None, KeywordSignatureKind.None, new string[0]);
            keywords.Add("XOR", KeywordKind.Operator | KeywordKind.Statement, Operator.None, KeywordSignatureKind.None, new string[0]);
            // YIELD, like EXIT, pairs a matching signature kind with resource text, here a single
            // signature string.
            keywords.Add("YIELD", KeywordKind.Statement, Operator.None, KeywordSignatureKind.Yield, new string[] { BranoMex.Prirara.Compiler.Properties.Resources.__nf12bc578c78dc56950f784a5 });
        }

        /// <summary>
        /// Gives the lower-case words for each of the six access scopes and joins combined scopes
        /// with and or or; for example, AssemblyOrProtected gives assembly or protected.
        /// ScopeKind.None and any other value fall to the default branch and return null, so
        /// callers that print the result must handle null.
        /// </summary>
        public static string GetScopeName(ScopeKind scope) {
            switch (scope) {
                default:
                    return null;
                case ScopeKind.Assembly:
                    return "assembly";
                case ScopeKind.AssemblyAndProtected:
                    return "assembly and protected";
                case ScopeKind.AssemblyOrProtected:
                    return "assembly or protected";
                case ScopeKind.Private:
                    return "private";
                case ScopeKind.Protected:
                    return "protected";
                case ScopeKind.Public:
                    return "public";
            }
        }

        /// <summary>The access a scope gives (ToVisibility), as a constant answers its Accessibility.</summary>
        public static AccessLevel ToAccessibility(ScopeKind scope) {
            return ToVisibility(scope);
        }

        /// <summary>A string literal's text without its quotes (Helpers.Unquote).</summary>
        public static string Unquote(string text) {
            return CoreModel.Helpers.Unquote(text);
        }

        /// <summary>A string literal's text (Unquote), as a method's conditional symbols are read.</summary>
        public static string Unescape(string text) {
            return Unquote(text);
        }

        /// <summary>
        /// Maps each scope to the metadata Visibility, where protected is called Family: Protected
        /// gives Family, and AssemblyAndProtected gives FamilyAndAssembly. ScopeKind.None and
        /// unknown values become Private rather than failing.
        /// </summary>
        public static Visibility ToVisibility(ScopeKind scope) {
            switch (scope) {
                case ScopeKind.Assembly: return Visibility.Assembly;
                case ScopeKind.AssemblyAndProtected: return Visibility.FamilyAndAssembly;
                case ScopeKind.AssemblyOrProtected: return Visibility.FamilyOrAssembly;
                case ScopeKind.Private: return Visibility.Private;
                case ScopeKind.Protected: return Visibility.Family;
                case ScopeKind.Public: return Visibility.Public;
                default: return Visibility.Private;
            }
        }

        /// <summary>
        /// The symbol model's access level for a language scope, name for name; like
        /// ToVisibility, unknown scopes (None included) fall back to Private.
        /// </summary>
        public static AccessLevel ToAccessLevel(ScopeKind scope) {
            switch (scope) {
                case ScopeKind.Assembly: return AccessLevel.Assembly;
                case ScopeKind.AssemblyAndProtected: return AccessLevel.AssemblyAndProtected;
                case ScopeKind.AssemblyOrProtected: return AccessLevel.AssemblyOrProtected;
                case ScopeKind.Private: return AccessLevel.Private;
                case ScopeKind.Protected: return AccessLevel.Protected;
                case ScopeKind.Public: return AccessLevel.Public;
                default: return AccessLevel.Private;
            }
        }

        /// <summary>
        /// Reverses ToVisibility case for case, except that Visibility.None maps to ScopeKind.None,
        /// while any other unknown value gives Private. The round trip is not exact for None:
        /// ToVisibility(None) gives Private, and FromVisibility(Private) gives Private, not None.
        /// </summary>
        public static ScopeKind FromVisibility(Visibility visibility) {
            switch (visibility) {
                case Visibility.Assembly: return ScopeKind.Assembly;
                case Visibility.FamilyAndAssembly: return ScopeKind.AssemblyAndProtected;
                case Visibility.FamilyOrAssembly: return ScopeKind.AssemblyOrProtected;
                case Visibility.Private: return ScopeKind.Private;
                case Visibility.Family: return ScopeKind.Protected;
                case Visibility.Public: return ScopeKind.Public;
                case Visibility.None: return ScopeKind.None;
                default: return ScopeKind.Private;
            }
        }

        /// <summary>
        /// Text that does not start with a single quote is returned unchanged. A null argument
        /// throws on StartsWith. The first and last characters (the quotes) are skipped, and a
        /// doubled quote inside the body is collapsed to one.
        /// </summary>
        public static string UnquoteString(string text) {
            // The ordinal comparison matches the quote character itself, with no culture rules
            // applied.
            if (text.StartsWith("'", StringComparison.Ordinal)) {
                // num starts at 1 to skip the opening quote, and the loop stops before the last
                // index, which is taken to be the closing quote; a lone quote of length 1 yields
                // the empty string.
                int num = 1;
                StringBuilder sb = new StringBuilder();
                while (num < text.Length - 1) {
                    // The num < Length - 2 test keeps the pair check inside the body, so the
                    // closing quote is never read as the second half of a pair. Example: 'it''s'
                    // has length 7. Indices 1 and 2 give i and t. Index 3 sees a quote followed by
                    // a quote, so num moves to 4 and one quote is appended. Index 5 gives s, and
                    // the loop ends at 6, returning it's.
                    if (text[num] == '\'' && num < text.Length - 2 && text[num + 1] == '\'') num++;
                    sb.Append(text[num]);
                    num++;
                }
                return sb.ToString();
            } else return text;
        }

        public static string GetNestedTypeName(TypeReference type) {
            // Generic instances are named entirely by GenericTypeNames.GetName, and the nesting
            // chain below is not walked for them.
            if (type is CoreModel.GenericInstance) return GenericTypeNames.GetName(type);
            StringBuilder sb = new StringBuilder();
            // Walks outward through NestedIn and puts each enclosing name in front, so Inner
            // nested in Outer yields Outer/Inner. No namespace is added, and a null type gives the
            // empty string.
            while (type != null) {
                string s = type.Name;
                // An array's name is replaced by its element's nested name plus [], found by
                // recursion, so each array level adds one [] suffix.
                if (type is CoreModel.ArrayType) s = GetNestedTypeName(((CoreModel.ArrayType)type).ElementType) + "[]";
                if (sb.Length == 0) sb.Append(s);
                else sb.Insert(0, string.Format(CultureInfo.InvariantCulture, "{0}/", s));
                type = type.NestedIn;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Recurses to the outermost type, which alone gets its Namespace and a dot; each nested
        /// level then adds a slash and its name. Example: Inner nested in Outer from namespace N
        /// gives N.Outer/Inner. A null type returns the empty string.
        /// </summary>
        public static string GetNamespaceQualifiedName(TypeReference type) {
            if (type == null) return "";
            string s = type.Name;
            if (type.NestedIn != null) s = GetNamespaceQualifiedName(type.NestedIn) + "/" + s;
            else s = type.Namespace + "." + s;
            return s;
        }

        /// <summary>
        /// Generic instances count their supplied type arguments, and other types report their
        /// declared GenericParameterCount. A null type reaches the second branch and throws on
        /// member access.
        /// </summary>
        public static int GetGenericArgumentCount(TypeReference type) {
            if (type is CoreModel.GenericInstance) return (type as CoreModel.GenericInstance).TypeArguments.Count;
            else return type.GenericParameterCount;
        }

        /// <summary>
        /// A property counts as static unless an accessor that is present says otherwise. Only
        /// ReadAccessor and ConstAccessor are checked, and a property with neither is reported
        /// static.
        /// </summary>
        public static bool IsStaticProperty(IPropertyElement property) {
            bool result = true;
            if (property.ReadAccessor != null && !property.ReadAccessor.IsStatic) return false;
            if (property.ConstAccessor != null && !property.ConstAccessor.IsStatic) return false;
            return result;
        }

        /// <summary>
        /// Applies the same rule to events over AddMethod and RemoveMethod: any present non-static
        /// accessor gives false, and an event with neither accessor gives true.
        /// </summary>
        public static bool IsStaticEvent(CodeCompletion.EventSymbol eventSymbol) {
            bool result = true;
            if (eventSymbol.AddMethod != null && !eventSymbol.AddMethod.IsStatic) return false;
            if (eventSymbol.RemoveMethod != null && !eventSymbol.RemoveMethod.IsStatic) return false;
            return result;
        }

        /// <summary>
        /// True only when every present accessor among ReadAccessor and ConstAccessor is virtual; a
        /// single non-virtual accessor is enough for false, and a property with neither accessor
        /// gives true.
        /// </summary>
        public static bool IsVirtualProperty(IPropertyElement property) {
            bool result = true;
            if (property.ReadAccessor != null && !property.ReadAccessor.IsVirtual) return false;
            if (property.ConstAccessor != null && !property.ConstAccessor.IsVirtual) return false;
            return result;
        }

        /// <summary>
        /// Checks AddMethod and RemoveMethod the same way IsVirtualProperty checks its accessors,
        /// so an event with no accessors counts as virtual.
        /// </summary>
        public static bool IsVirtualEvent(CodeCompletion.EventSymbol eventSymbol) {
            bool result = true;
            if (eventSymbol.AddMethod != null && !eventSymbol.AddMethod.IsVirtual) return false;
            if (eventSymbol.RemoveMethod != null && !eventSymbol.RemoveMethod.IsVirtual) return false;
            return result;
        }

        /// <summary>
        /// Returns the shared table itself, not a copy, so anything added through it is seen by
        /// every later caller.
        /// </summary>
        public static KeywordTable Keywords { get { return keywords; } }
    }
}
