/*
 * Wraps one member of a type as a code-completion entry and derives everything else from the
 * member's kind and symbol: a numeric Kind, a description text and code snippets. The constructor
 * fixes Kind once from member type and visibility. IntGetDescription builds a signature line and a
 * documentation key, appends a summary taken from the symbol's own doc comment or, failing that,
 * from the XML documentation store by key, and caches the result. GetMemberCode builds declaration
 * text and empty-body implementation text for events, fields, methods, constructors and
 * properties; a property expands into extra getter and setter entries. The static GetClassName
 * overloads and GetElreviaFileName produce the documentation keys and type display names these
 * paths rely on, and most types are resolved against the context type through the provider before
 * they are printed.
 */
using System.Globalization;
using System.Text;
using CodeCompletion;
using Comments;
using Configuration;
using CoreModel;
using PropertyAccess = BranoMex.Prirara.CodeModel.PropertyAccess;

namespace ParseTree
{
    public partial class MemberInfo : MemberCodeProvider
    {
        /// <summary>
        /// The wrapped member; its MemberType picks the branch in each instance method here, and
        /// its Symbol is cast to the model type that matches that branch.
        /// </summary>
        private CoreModel.MemberEntry entity;
        private CodeCompletionProvider provider;
        /// <summary>
        /// Type the member is viewed from; declared member and parameter types are resolved against
        /// it before display, and for an extension method it is the receiver type used to infer
        /// generic arguments.
        /// </summary>
        private TypeReference contextType;
        /// <summary>
        /// True when the member is listed as an extension method: Kind becomes ExtensionMethod and
        /// the description hides the first parameter.
        /// </summary>
        private bool forceStatic;
        /// <summary>
        /// Cached description; null until IntGetDescription first runs, after which that method
        /// returns it unchanged.
        /// </summary>
        private string description;

        public MemberInfo(TypeReference contextType, CoreModel.MemberEntry entity, TypeReference ownerType, CodeCompletionProvider provider, bool forceStatic = false)
        {
            this.contextType = contextType;
            OwnerType = ownerType;
            // Kind stays -1 for any member kind the switch below does not handle, such as a field
            // that is neither constant nor property.
            Kind = (Operator)(-1);
            Name = entity.Name;
            this.entity = entity;
            this.provider = provider;
            this.forceStatic = forceStatic;
            int positionAdjustment;
            // Kind is a base value per member kind plus a visibility offset: public or any
            // unlisted visibility adds 0, protected 1, assembly 2 and private 3. For example a
            // private property gets 102 + 3 = 105 and a protected event gets 30 + 1 = 31.
            switch (entity.Visibility)
            {
                case Visibility.Protected:
                case Visibility.ProtectedAndAssembly:
                    positionAdjustment = 1;
                    break;
                case Visibility.Private:
                    positionAdjustment = 3;
                    break;
                case Visibility.Assembly:
                case Visibility.ProtectedOrAssembly:
                    positionAdjustment = 2;
                    break;
                default:
                    positionAdjustment = 0;
                    break;
            }
            switch (entity.MemberType)
            {
                case System.Reflection.MemberTypes.Event:
                    Kind = (Operator)(30 + positionAdjustment);
                    break;
                case System.Reflection.MemberTypes.Field:
                    // A constant is reported as a field but gets its own icon block
                    // starting at 6.
                    if (entity.Symbol is CodeConstant)
                        Kind = (Operator)(6 + positionAdjustment);
                    else
                        Kind = (Operator)(42 + positionAdjustment);
                    break;
                case System.Reflection.MemberTypes.Method:
                case System.Reflection.MemberTypes.Constructor:
                    // Extension methods get one fixed Kind whatever their visibility, so the
                    // visibility offset is not applied here.
                    if (forceStatic)
                        Kind = Operator.ExtensionMethod;
                    else
                        Kind = (Operator)(72 + positionAdjustment);
                    break;
                case System.Reflection.MemberTypes.Property:
                    Kind = (Operator)(102 + positionAdjustment);
                    break;
            }
        }

        /// <summary>
        /// Exposes the wrapped entry so IsDuplicateOf can read the member type and symbol of
        /// another item.
        /// </summary>
        public CoreModel.MemberEntry Source => entity;

        /// <summary>The type the listed member belongs to; the documentation keys name it.</summary>
        public TypeReference OwnerType { get; private set; }

        /// <summary>
        /// Builds the text on the first call and returns the cache afterwards; the field is set to
        /// an empty string first, so a member kind the switch does not handle yields only whatever
        /// summary is found.
        /// </summary>
        protected override string IntGetDescription()
        {
            string summary = null;
            TypeReference[] ourParams = null;
            int parametercount;
            if (description != null)
                return description;
            description = "";
            string nameinfo = "";
            StringBuilder sb;
            switch (entity.MemberType)
            {
                case System.Reflection.MemberTypes.Event:
                    var ev = (CodeEvent)entity.Symbol;
                    // nameinfo is the documentation key: a one-letter kind prefix, the owner type
                    // name and the member name, for example E:Owner.Changed for an event named
                    // Changed.
                    nameinfo = $"E:{OwnerType.Name}.{entity.Name}";
                    description = $"{entity.Name} : {Helpers.GetDisplayTypeName(provider.ResolveType(contextType, ev.Type))}";
                    break;
                case System.Reflection.MemberTypes.Field:
                    // Fields resolve their declared type against the context type and display as
                    // 'Name : Type', with an F: key.
                    var pr = (CodeProperty)entity.Symbol;
                    var res = provider.ResolveType(contextType, pr.Type);
                    nameinfo = $"F:{OwnerType.Name}.{entity.Name}";
                    description = $"{entity.Name} : {Helpers.GetDisplayTypeName(res)}";
                    break;
                case System.Reflection.MemberTypes.Method:
                case System.Reflection.MemberTypes.Constructor:
                    var m = (Member)entity.Symbol;
                    parametercount = m.ParameterCount;
                    sb = new StringBuilder();
                    sb.AppendFormat("method {0}", entity.Name);
                    // For a generic extension method, the first parameter's declared type is
                    // matched against the context type to fill ourParams, so later types print
                    // with inferred arguments instead of type parameters.
                    if (forceStatic)
                    {
                        var cnt = m.GenericParameterCount;
                        if (cnt > 0)
                        {
                            ourParams = new TypeReference[cnt];
                            provider.InferGenericArguments(m.GetParameter(0).Type, contextType, ourParams);
                        }
                    }

                    // Parameters print as 'name: Type' joined by ', ', prefixed by 'params ' or,
                    // failing that, by 'var ' or 'out '; an extension method starts at index 1 to
                    // hide the receiver, so a three-parameter extension method lists only
                    // parameters 1 and 2.
                    if (parametercount > 0)
                    {
                        sb.Append('(');
                        var start = 0;
                        if (forceStatic)
                            start = 1;
                        for (var i = start; i < parametercount; i++)
                        {
                            var p = m.GetParameter(i);
                            if (i > start)
                                sb.Append(", ");
                            if (p.IsParams)
                                sb.Append("params ");
                            else
                                switch (p.Modifier)
                                {
                                    case ParameterMode.Var:
                                        sb.Append("var ");
                                        break;
                                    case ParameterMode.Out:
                                        sb.Append("out ");
                                        break;
                                }
                            sb.Append(p.Name);
                            sb.Append(": ");
                            // Inferred generic arguments are used only when inference ran;
                            // otherwise the type is resolved against the context type alone.
                            if (forceStatic == true && ourParams != null)
                            {
                                var other = provider.ResolveType(contextType, ourParams, p.Type);
                                sb.Append(Helpers.GetDisplayTypeName(other));
                            }
                            else
                                sb.Append(Helpers.GetDisplayTypeName(provider.ResolveType(contextType, p.Type)));
                        }
                        sb.Append(')');
                    }
                    var resultType = m.Result.Type;
                    // A null result type leaves out the ': Type' suffix entirely.
                    if (resultType != null)
                    {
                        sb.Append(": ");
                        if (forceStatic == true && ourParams != null)
                        {
                            var other = provider.ResolveType(contextType, ourParams, resultType);
                            sb.Append(Helpers.GetDisplayTypeName(other));
                        }
                        else
                            sb.Append(Helpers.GetDisplayTypeName(provider.ResolveType(contextType, resultType)));
                    }
                    // The method's key comes from GetClassName, which lists parameter types in the
                    // M:Owner.Name(A,B) form so it can match the XML documentation store.
                    nameinfo = GetClassName(OwnerType, m, provider);
                    description = sb.ToString();
                    break;
                case System.Reflection.MemberTypes.Property:
                    var pv = (CoreModel.IPropertyElement)entity.Symbol;
                    sb = new StringBuilder();
                    var nameinfoSb = new StringBuilder();
                    nameinfoSb.AppendFormat("P:{0}.{1}", OwnerType.Name, entity.Name);
                    sb.Append("property ");
                    sb.Append(entity.Name);
                    // Indexed properties show their parameters in square brackets in the
                    // description and in parentheses, comma-separated without spaces, in the
                    // documentation key.
                    if (pv.ParameterCount > 0)
                    {
                        nameinfoSb.Append('(');
                        sb.Append('[');
                        // The count is lowered and raised again around the loop: with two
                        // parameters it becomes 1, passes the 0 <= 1 check, returns to 2, and the
                        // loop runs for indices 0 and 1, so each parameter is visited once.
                        parametercount = pv.ParameterCount - 1;
                        var start = 0;
                        if (start <= parametercount)
                        {
                            parametercount++;
                            do
                            {
                                var p = pv.GetParameter(start);
                                if (start > 0)
                                {
                                    sb.Append(", ");
                                    nameinfoSb.Append(',');
                                }
                                if (p.IsParams)
                                    sb.Append("params ");
                                else
                                    switch (p.Modifier)
                                    {
                                        case ParameterMode.Var:
                                            sb.Append("var ");
                                            break;
                                        case ParameterMode.Out:
                                            sb.Append("out ");
                                            break;
                                    }
                                sb.Append(p.Name);
                                sb.Append(": ");
                                sb.Append(Helpers.GetDisplayTypeName(provider.ResolveType(contextType, p.Type)));
                                nameinfoSb.Append(GetElreviaFileName(provider.ResolveType(contextType, p.Type), true));
                                start++;
                            }
                            while (start != parametercount);
                        }
                        sb.Append(']');
                        nameinfoSb.Append(')');
                    }
                    sb.Append(" : ");
                    sb.Append(Helpers.GetDisplayTypeName(provider.ResolveType(contextType, pv.Result.Type)));
                    // A read accessor adds ' read' and a ConstAccessor adds ' write', so a
                    // property with both ends as 'property Name : T read write;'.
                    if (pv.ReadAccessor != null)
                        sb.Append(" read");
                    if (pv.ConstAccessor != null)
                        sb.Append(" write");
                    sb.Append(';');
                    description = sb.ToString();
                    nameinfo = nameinfoSb.ToString();
                    break;
            }
            // A symbol that carries its own doc comment takes priority: its summary is parsed and
            // trimmed, and an empty comment gives no summary. Only symbols without one fall back
            // to the XML documentation lookup, and that lookup needs a non-empty key.
            var hmakeCommentMixin = entity.Symbol as DocumentedEntity;
            if (hmakeCommentMixin != null)
            {
                var summaryTemp = hmakeCommentMixin.DocComment;
                if (summaryTemp.Length > 0)
                {
                    var ce = CommentParser.Parse(summaryTemp);
                    summary = ce?.Summary?.Trim();
                }
            }
            else if (nameinfo.Length > 0)
            {
                summary = CodeCompletionProvider.XmlDocumentation.GetSummary(nameinfo);
            }
            // The summary goes on a new line after the signature; a null or empty summary leaves
            // the signature alone.
            if (!string.IsNullOrEmpty(summary))
                description = $"{description}\r\n{summary}";
            return description;
        }

        /// <summary>
        /// Only another MemberInfo of the same member type can match, and only methods and
        /// constructors are compared, by signature through Helpers.IsIdenticalSignature; events,
        /// fields and properties never count as duplicates of each other.
        /// </summary>
        public override bool IsDuplicateOf(CompletionItem other)
        {
            var result = false;
            if (!(other is MemberInfo))
                return result;

            var info = (MemberInfo)other;
            if (info.Source.MemberType == entity.MemberType)
            {
                if (entity.MemberType != System.Reflection.MemberTypes.Method && entity.MemberType != System.Reflection.MemberTypes.Constructor)
                    return false;

                if (Helpers.IsIdenticalSignature(provider, null, (Member)info.Source.Symbol, (Member)entity.Symbol, true, false))
                    return true;
            }
            return result;
        }

        /// <summary>
        /// Builds a method's documentation key as 'M:Owner.Name' plus, when there are parameters, a
        /// comma-separated type list in parentheses without spaces. A type parameter is written as
        /// a backtick and its ParameterNo; other types are instantiated against the declaring type
        /// and named by GetElreviaFileName. A parameterless method gets no parentheses.
        /// </summary>
        public static string GetClassName(TypeReference ownerType, Member method, OverloadResolver provider)
        {
            var pCount = method.ParameterCount;
            var sb = new StringBuilder();
            sb.AppendFormat("M:{0}.{1}", ownerType.Name, method.Name);
            if (pCount > 0)
            {
                sb.Append('(');
                var cnt = pCount - 1;
                var pIdx = 0;
                // Same count-down-and-up loop as in the description: it visits indices 0 to
                // ParameterCount - 1 once each.
                if (pIdx <= cnt)
                {
                    cnt++;
                    do
                    {
                        var oaps = method.GetParameter(pIdx);
                        if (pIdx > 0)
                            sb.Append(',');
                        var ot = oaps.Type;
                        if (ot is CompilerDirective)
                            sb.AppendFormat("`{0}", ((CompilerDirective)ot).ParameterNo);
                        else
                            sb.Append(GetElreviaFileName(provider.InstantiateGenerics(method.DeclaringType, oaps.Type), true));
                        pIdx++;
                    }
                    while (pIdx != cnt);
                }
                sb.Append(')');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same key format for a property with a P: prefix; a property without index parameters
        /// gets no parentheses.
        /// </summary>
        public static string GetClassName(TypeReference ownerType, CoreModel.IPropertyElement pv, OverloadResolver provider)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("P:{0}.{1}", ownerType.Name, pv.Name);
            if (pv.ParameterCount > 0)
            {
                sb.Append('(');
                var cnt = pv.ParameterCount - 1;
                var pIdx = 0;
                if (pIdx <= cnt)
                {
                    cnt++;
                    do
                    {
                        var p = pv.GetParameter(pIdx);
                        if (pIdx > 0)
                            sb.Append(',');
                        var t = p.Type;
                        if (t is CompilerDirective)
                            sb.AppendFormat("`{0}", ((CompilerDirective)t).ParameterNo);
                        else
                            sb.Append(GetElreviaFileName(provider.InstantiateGenerics(pv.DeclaringType, p.Type), true));

                        pIdx++;
                    }
                    while (pIdx != cnt);
                }
                sb.Append(')');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turns a type into display text by recursion, checking in a fixed order: sequence,
        /// nullable, unspecified, type parameter and generic instance come before pointer, array,
        /// by-ref, nested and plain names, so a type that fits several checks takes the first.
        /// showGenerics only affects the plain-name branch.
        /// </summary>
        public static string GetElreviaFileName(TypeReference t, bool showGenerics = true)
        {
            // A null type maps to a resource string, so callers can pass a type that failed to
            // resolve.
            if (t is null)
                return BranoMex.Prirara.Compiler.Properties.Resources.NullPascalName;
            if (t is SequenceType)
                return "sequence of " + GetElreviaFileName((t as SequenceType).ElementType);
            if (t is CoreModel.NullableType)
                return "nullable " + GetElreviaFileName((t as CoreModel.NullableType).ElementType);
            if (t is UnspecifiedType)
                return BranoMex.Prirara.Compiler.Properties.Resources.AnonymousType;
            if (t is CompilerDirective)
                return ((TypeReference)(t as CompilerDirective)).Name;

            // A generic instance names its definition with showGenerics false so the definition's
            // own parameter list is not added, then lists the actual arguments; a definition named
            // List with a backtick suffix and one argument Integer gives List<Integer>.
            if (t is CoreModel.GenericInstance) {
                var name = GetElreviaFileName(((t as CoreModel.GenericInstance).GenericType), false) + "<";
                var i = (t as CoreModel.GenericInstance).GenericArguments.Count - 1;
                var j = 0;
                if (j <= i) {
                    i++;
                    do {
                        if (j != 0)
                            name += ",";
                        name += GetElreviaFileName((t as CoreModel.GenericInstance).GenericArguments[j], true);
                        j++;
                    }
                    while (j != i);
                }
                name += ">";
                return name;
            }
            // Unmanaged pointers and by-ref types both print with a leading caret.
            if (t.IsUnmanagedPtr)
                return "^" + GetElreviaFileName(t.SubType);
            if (t.IsArray)
            {
                // A bounded array lists each dimension as low..high separated by ', '; a dimension
                // with no matching high bound prints only 'low..'. Lows {0, 1} with highs {9} give
                // T[0..9, 1..].
                if (t is BoundedArray) {
                    var low = t.LowBounds;
                    var high = t.HighBounds;
                    var name = GetElreviaFileName(t.SubType) + "[";
                    var i = low.Length - 1;
                    var j = 0;
                    if (j <= i)
                    {
                        i++;
                        do
                        {
                            if (j != 0)
                                name += ", ";
                            name = name + low[j] + "..";
                            if (j < high.Length)
                                name = name + high[j];
                            j++;
                        }
                        while (j != i);
                    }
                    name += "]";
                    return name;
                }
                return GetElreviaFileName(t.SubType) + "[]";
            }
            if (t.IsByRef)
                return "^" + GetElreviaFileName(t.SubType);
            // Nested types are prefixed by the enclosing type's display name and return before the
            // backtick handling below, so their own Name prints unchanged.
            if (t.NestedIn != null)
                return GetElreviaFileName(t.NestedIn) + "." + t.Name;
            var result = t.Name;
            if (result == null)
                return "";
            // Generic definitions drop the backtick and everything after it and, when showGenerics
            // is set, append their type parameter names, so a name Map with that suffix and
            // parameters K and V becomes Map<K,V>.
            if (t.GenericParameterCount > 0 && result.IndexOf('`') != -1)
            {
                result = result.Substring(0, result.IndexOf('`'));
                if (showGenerics)
                {
                    result += "<";
                    var cnt = t.GenericParameterCount - 1;
                    var idx = 0;
                    if (idx <= cnt)
                    {
                        cnt++;
                        do
                        {
                            if (idx != 0)
                                result += ",";
                            result += ((TypeReference)t.GetGenericParameter(idx)).Name;
                            idx++;
                        }
                        while (idx != cnt);
                    }
                    result += ">";
                }
            }
            // A name ending in .__Global keeps everything up to and including the dot and appends
            // <Global>: for Foo.__Global, 12 minus 9 plus 1 keeps 4 characters, giving
            // Foo.<Global>.
            if (result.EndsWith(".__Global", System.StringComparison.InvariantCulture))
                return result.Substring(0, result.Length - ".__Global".Length + 1) + "<Global>";
            return result;
        }

        public override ParseOptions[] GetMemberCode(string cn)
        {
            string localname = "";
            ParseOptions[] result = null;
            switch (entity.MemberType)
            {
                case System.Reflection.MemberTypes.Event:
                    var tev = (CodeEvent)entity.Symbol;
                    result = new ParseOptions[1];
                    result[0] = new ParseOptions();
                    result[0].Label = entity.Name;
                    // Each entry kind gets its own Verbosity: events Value1, fields and field
                    // getters Value2, methods and method accessors Value3, the property itself
                    // Value0.
                    result[0].Verbosity = Verbosity.Value1;
                    var type = Helpers.GetDisplayTypeName(provider.ResolveType(contextType, tev.Type));

                    // The event's declaration reads 'event Name : Type;' and its Signature is the
                    // normalized type name rather than a parameter list.
                    result[0].Declaration = string.Format(CultureInfo.InvariantCulture, "event {0} : {1};", entity.Name, type);
                    result[0].Signature = NormalizeTypeName(type);
                    result[0].DefaultVisibility = KeywordRegistry.FromVisibility(tev.Visibility);
                    break;
                case System.Reflection.MemberTypes.Field:
                    var tprop = (CodeProperty)entity.Symbol;
                    result = new ParseOptions[1];
                    result[0] = new ParseOptions();
                    result[0].Label = entity.Name;
                    result[0].Verbosity = Verbosity.Value2;
                    type = Helpers.GetDisplayTypeName(provider.ResolveType(contextType, tprop.Type));
                    result[0].Declaration = string.Format(CultureInfo.InvariantCulture, "{0} : {1};", entity.Name, type);
                    result[0].Signature = NormalizeTypeName(type);
                    result[0].DefaultVisibility = KeywordRegistry.FromVisibility(tprop.Visibility);
                    break;
                case System.Reflection.MemberTypes.Method:
                case System.Reflection.MemberTypes.Constructor:
                    var tm = (Member)entity.Symbol;
                    result = new ParseOptions[1];
                    result[0] = new ParseOptions();
                    result[0].DefaultVisibility = KeywordRegistry.FromVisibility(tm.Visibility);
                    var pc = tm.ParameterCount;
                    var declText = new StringBuilder();
                    var vName = new StringBuilder();
                    // A constructor's declaration is just 'constructor' with no name, while its
                    // implementation header is 'constructor cn'; methods use 'method Name' and
                    // 'method cn.Name'.
                    if (entity.MemberType == System.Reflection.MemberTypes.Constructor)
                    {
                        declText.Append("constructor");
                        vName.AppendFormat("constructor {0}", cn);
                    }
                    else
                    {
                        declText.AppendFormat("method {0}", entity.Name);
                        vName.AppendFormat("method {0}.{1}", cn, entity.Name);
                    }
                    result[0].Label = entity.Name;
                    // Generic parameter names go into both texts as <T,U> before the parameter
                    // list.
                    if (tm.GenericParameterCount > 0)
                    {
                        var gencode = new StringBuilder();
                        gencode.Append('<');
                        var cnt2 = tm.GenericParameterCount - 1;
                        var pIdx2 = 0;
                        if (pIdx2 <= cnt2)
                        {
                            cnt2++;
                            do
                            {
                                var ga = tm.GetGenericParameter(pIdx2);
                                if (pIdx2 > 0)
                                    gencode.Append(',');
                                gencode.Append(ga.Name);
                                pIdx2++;
                            }
                            while (pIdx2 != cnt2);
                        }
                        gencode.Append('>');
                        declText.Append(gencode.ToString());
                        vName.Append(gencode.ToString());
                    }
                    // Parameters are separated by '; ' here, unlike the ', ' in the description,
                    // and the params check and the modifier switch run independently of each
                    // other.
                    if (pc > 0)
                    {
                        var s1 = new StringBuilder();
                        var s2 = new StringBuilder();
                        s1.Append('(');
                        var cnt = pc - 1;
                        var pIdx = 0;
                        if (pIdx <= cnt)
                        {
                            cnt++;
                            do
                            {
                                var p = tm.GetParameter(pIdx);
                                if (pIdx > 0)
                                    s1.Append("; ");

                                if (p.IsParams)
                                    s1.Append("params ");
                                switch (p.Modifier)
                                {
                                    case ParameterMode.Var:
                                        s1.Append("var ");
                                        break;
                                    case ParameterMode.Out:
                                        s1.Append("out ");
                                        break;
                                }
                                s1.Append(p.Name);
                                s1.Append(": ");
                                var ptype = Helpers.GetDisplayTypeName(provider.ResolveType(contextType, p.Type));
                                s1.Append(ptype);
                                // Signature gains one '@Type:' token per parameter; a method
                                // without parameters keeps an empty Signature.
                                s2.AppendFormat("@{0}:", NormalizeTypeName(ptype));
                                pIdx++;
                            }
                            while (pIdx != cnt);
                        }
                        s1.Append(')');
                        declText.Append(s1.ToString());
                        vName.Append(s1.ToString());
                        localname = s2.ToString();
                    }
                    var resl = tm.Result.Type;
                    // The result type is resolved before the null check; when it comes back null,
                    // ResultType stays unset and no ': Type' is written.
                    resl = provider.ResolveType(contextType, resl);
                    if (resl != null)
                    {
                        var restype = Helpers.GetDisplayTypeName(resl);
                        declText.AppendFormat(": {0}", restype);
                        vName.AppendFormat(": {0}", restype);
                        result[0].ResultType = NormalizeTypeName(restype);
                    }
                    declText.Append(';');
                    result[0].Verbosity = Verbosity.Value3;
                    result[0].Declaration = declText.ToString();
                    result[0].Signature = localname;
                    // Implementation repeats the header with the class-qualified name and adds an
                    // empty body, so 'method cn.Foo(a: T): R;' is followed by begin and end lines.
                    vName.Append(";\r\nbegin\r\nend;");
                    result[0].Implementation = vName.ToString();
                    break;
                case System.Reflection.MemberTypes.Property:
                    var tpv = (CoreModel.IPropertyElement)entity.Symbol;
                    declText = new StringBuilder();
                    var getName = new StringBuilder();
                    var getVName = new StringBuilder();
                    var setName = new StringBuilder();
                    var setVName = new StringBuilder();
                    var paramNames = new StringBuilder();
                    var hasGetter = tpv.ReadAccessor != null;
                    var hasSetter = tpv.ConstAccessor != null;
                    declText.Append("property ");
                    declText.Append(entity.Name);
                    // The getter defaults to a backing field and the setter to a method, each
                    // replaceable by NodeContext.Options; indexed properties force both to methods
                    // further down.
                    var getterMode = PropertyAccess.Field;
                    if (NodeContext.Options != null)
                        getterMode = NodeContext.Options.ReadAccess;

                    var setterMode = PropertyAccess.Method;
                    if (NodeContext.Options != null)
                        setterMode = NodeContext.Options.WriteAccess;
                    if (tpv.ParameterCount > 0)
                    {
                        getterMode = PropertyAccess.Method;
                        setterMode = PropertyAccess.Method;
                    }
                    // When Options.IsEnabled is set and an unindexed property has both accessors,
                    // both flags are cleared, so the declaration gets no read or write clause and
                    // only result[0] is produced.
                    var optimized = NodeContext.Options != null ? NodeContext.Options.IsEnabled : false;
                    if (tpv.ParameterCount == 0 && optimized && hasGetter && hasSetter)
                    {
                        hasGetter = false;
                        hasSetter = false;
                    }
                    // getName holds the accessor's declaration and getVName its implementation
                    // header; in Field mode only getName is filled, and it declares the field
                    // fName.
                    switch (getterMode)
                    {
                        case PropertyAccess.Field:
                            getName.AppendFormat("f{0}", entity.Name);
                            break;
                        case PropertyAccess.Method:
                            getName.AppendFormat("method Get{0}", entity.Name);
                            getVName.AppendFormat("method {0}.Get{1}", cn, entity.Name);
                            break;
                    }
                    // A field-mode setter needs no code of its own, because its write clause names
                    // the fName field.
                    switch (setterMode)
                    {
                        case PropertyAccess.Field:
                            break;
                        case PropertyAccess.Method:
                            setName.AppendFormat("method Set{0}(", entity.Name);
                            setVName.AppendFormat("method {0}.Set{1}(", cn, entity.Name);
                            break;
                    }
                    // Index parameters go into every text, separated by '; ', with brackets in the
                    // declaration and parentheses for the getter; the setter texts get a trailing
                    // '; ' so the value parameter follows the indices, as in 'method SetItem(i:
                    // Integer; value: T);'.
                    if (tpv.ParameterCount > 0)
                    {
                        declText.Append('[');
                        getName.Append('(');
                        getVName.Append('(');
                        var cnt = tpv.ParameterCount - 1;
                        var idx = 0;
                        if (idx <= cnt)
                        {
                            cnt++;
                            do
                            {
                                var p = tpv.GetParameter(idx);
                                if (idx > 0)
                                {
                                    declText.Append("; ");
                                    getName.Append("; ");
                                    getVName.Append("; ");
                                    setName.Append("; ");
                                    setVName.Append("; ");
                                }
                                // Index parameter types are displayed from their declared type,
                                // without resolving against the context type.
                                var pType = Helpers.GetDisplayTypeName(p.Type);
                                var pName = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", p.Name, pType);
                                declText.Append(pName);
                                getName.Append(pName);
                                getVName.Append(pName);
                                setName.Append(pName);
                                setVName.Append(pName);
                                paramNames.AppendFormat(CultureInfo.InvariantCulture, "@{0}:", NormalizeTypeName(pType));
                                idx++;
                            }
                            while (idx != cnt);
                        }
                        declText.Append(']');
                        getVName.Append(')');
                        getName.Append(')');
                        setVName.Append("; ");
                        setName.Append("; ");
                    }
                    // retTypeText is shared: it ends the property declaration, gives the field or
                    // getter its type, and follows 'value' in the setter.
                    var retTypeText = string.Format(CultureInfo.InvariantCulture, ": {0}", Helpers.GetDisplayTypeName(tpv.Result.Type));
                    declText.Append(retTypeText);
                    getName.AppendFormat(CultureInfo.InvariantCulture, "{0};", retTypeText);
                    if (getterMode == PropertyAccess.Method)
                        getVName.AppendFormat(CultureInfo.InvariantCulture, "{0};\r\nbegin\r\nend;", retTypeText);
                    if (setterMode == PropertyAccess.Method)
                    {
                        setName.AppendFormat(CultureInfo.InvariantCulture, "value{0});", retTypeText);
                        setVName.AppendFormat(CultureInfo.InvariantCulture, "value{0});\r\nbegin\r\nend;", retTypeText);
                    }

                    // Entry 0 is the property itself; the getter takes index 1 when present, and
                    // the setter takes the next free index only in Method mode. With a field
                    // getter and method setter on a property Count, the entries are 'property
                    // Count: T read fCount write SetCount;', 'fCount: T;' and 'method
                    // SetCount(value: T);'.
                    var localCount = 1;
                    var getterIndex = -1;
                    var setterIndex = -1;
                    if (hasGetter)
                    {
                        getterIndex = localCount;
                        localCount++;
                    }
                    if (hasSetter && setterMode != PropertyAccess.Field)
                    {
                        setterIndex = localCount;
                        localCount++;
                    }

                    result = new ParseOptions[localCount];
                    result[0] = new ParseOptions();
                    if (hasGetter)
                    {
                        switch (getterMode)
                        {
                            case PropertyAccess.Field:
                                declText.AppendFormat(CultureInfo.InvariantCulture, " read f{0}", entity.Name);
                                result[getterIndex] = new ParseOptions();
                                result[getterIndex].Label = string.Format(CultureInfo.InvariantCulture, "f{0}", entity.Name);
                                result[getterIndex].Verbosity = Verbosity.Value2;
                                // Each accessor entry gets ProtectedStatic as default visibility
                                // whatever the property's own visibility; only result[0] uses the
                                // property's visibility.
                                result[getterIndex].DefaultVisibility = ScopeKind.ProtectedStatic;
                                result[getterIndex].Declaration = getName.ToString();
                                result[getterIndex].Signature = NormalizeTypeName(Helpers.GetDisplayTypeName(tpv.Result.Type));
                                break;
                            case PropertyAccess.Method:
                                declText.AppendFormat(CultureInfo.InvariantCulture, " read Get{0}", entity.Name);
                                result[getterIndex] = new ParseOptions();
                                result[getterIndex].Label = string.Format(CultureInfo.InvariantCulture, "Get{0}", entity.Name);
                                result[getterIndex].Verbosity = Verbosity.Value3;
                                result[getterIndex].DefaultVisibility = ScopeKind.ProtectedStatic;
                                result[getterIndex].Declaration = getName.ToString();
                                result[getterIndex].Implementation = getVName.ToString();
                                result[getterIndex].Signature = paramNames.ToString();
                                result[getterIndex].ResultType = NormalizeTypeName(Helpers.GetDisplayTypeName(tpv.Result.Type));
                                break;
                        }
                    }
                    result[0].Label = entity.Name;
                    result[0].Verbosity = Verbosity.Value0;
                    result[0].DefaultVisibility = KeywordRegistry.FromVisibility(tpv.Visibility);
                    // This Signature and the getter's are copied before the setter appends the
                    // value type, so only the setter's Signature ends with an extra '@Type:' for
                    // value.
                    result[0].Signature = paramNames.ToString();
                    var restypename = NormalizeTypeName(Helpers.GetDisplayTypeName(tpv.Result.Type));
                    result[0].ResultType = restypename;
                    // A field-mode setter only adds ' write fName' to the declaration and creates
                    // no entry.
                    if (hasSetter)
                    {
                        switch (setterMode)
                        {
                            case PropertyAccess.Field:
                                declText.AppendFormat(" write f{0}", entity.Name);
                                break;
                            case PropertyAccess.Method:
                                declText.AppendFormat(CultureInfo.InvariantCulture, " write Set{0}", entity.Name);
                                result[setterIndex] = new ParseOptions();
                                result[setterIndex].Label = string.Format(CultureInfo.InvariantCulture, "Set{0}", entity.Name);
                                result[setterIndex].Verbosity = Verbosity.Value3;
                                result[setterIndex].DefaultVisibility = ScopeKind.ProtectedStatic;
                                result[setterIndex].Declaration = setName.ToString();
                                result[setterIndex].Implementation = setVName.ToString();
                                paramNames.AppendFormat("@{0}:", restypename);
                                result[setterIndex].Signature = paramNames.ToString();
                                break;
                        }
                    }
                    declText.Append(';');
                    result[0].Declaration = declText.ToString();
                    break;
            }
            return result;
        }
    }
}
