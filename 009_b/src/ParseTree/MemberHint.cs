/*
 * Presents one member of an owner type as a completion entry for overriding it, and generates the
 * code for that override. The constructor reads the member's kind once to set Kind, a display line
 * and a documentation id. IntGetDescription later turns that id into "Override from" text plus a
 * documentation summary and caches the result. IsDuplicateOf recognises method and constructor
 * entries whose signatures are identical. CreateOverrideEntries rebuilds text from the same member
 * and the stored class name: the override declaration, an empty implementation body, and for
 * properties any backing field or accessor methods, shaped by NodeContext.Options.
 */
using BranoMex.Prirara.CodeModel;

namespace ParseTree {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class MemberHint : CompletionItem {
        /// <summary>
        /// This is the member the entry stands for. Its MemberType picks the branch in the
        /// constructor and in CreateOverrideEntries, and Symbol returns it.
        /// </summary>
        private CoreModel.MemberEntry member;
        /// <summary>
        /// Taken from the owner type, it passes types through InstantiateGenerics for display and
        /// is handed to the signature comparison in IsDuplicateOf.
        /// </summary>
        private OverloadResolver provider;
        /// <summary>
        /// Documentation key such as "E:Owner.Name". It stays empty for member kinds the
        /// constructor does not handle, which suppresses the description.
        /// </summary>
        private string memberId;
        private TypeReference ownerType;
        /// <summary>
        /// Built on the first request by IntGetDescription and reused afterwards.
        /// </summary>
        private string description;
        /// <summary>
        /// Class name written into implementation headers, as in "method C.Name" or "constructor
        /// C".
        /// </summary>
        private string className;

        /// <summary>
        /// Turns a display type name into the form used in signature keys. "array of " becomes a
        /// "$" prefix, so "array of Integer" gives "$Integer" once it has gone through
        /// TextHelper.Normalize (as MemberCodeProvider.NormalizeTypeName does).
        /// </summary>
        private string ToIdTypeName(string typeName) {
            string result = Utilities.TextHelper.Normalize(typeName);
            // The test is ordinal and case-sensitive, and 9 is the length of the "array of "
            // prefix that is cut off.
            if (result.StartsWith("array of ", System.StringComparison.Ordinal)) result = "$" + result.Substring(9);
            return result;
        }

        /// <summary>
        /// Builds the type text used in property documentation ids, recursing into element,
        /// argument and enclosing types. withGenericParameters only matters for a plain named type.
        /// The generic type of an instance is printed with false, so an instance of "List`1" with
        /// Integer gives "List&lt;Integer&gt;" rather than also listing the parameter names.
        /// </summary>
        private static string GetTypeDisplayName(TypeReference type, [System.Runtime.InteropServices.DefaultParameterValue(true)] bool withGenericParameters) {
            if (type == null) return "<unknown type>";
            // Wrapper kinds are checked before the array, pointer and nested tests. Their element
            // type is printed recursively after a word prefix such as "sequence of ".
            if (type is SequenceType) return "sequence of " + GetTypeDisplayName((type as SequenceType).ElementType, true);
            if (type is CoreModel.NullableType) return "nullable " + GetTypeDisplayName((type as CoreModel.NullableType).ElementType, true);
            if (type is UnspecifiedType) return "<untyped var>";
            if (type is CompilerDirective) return ((TypeReference)(type as CompilerDirective)).Name;
            string name;
            if (type is CoreModel.GenericInstance) {
                string result = GetTypeDisplayName((type as CoreModel.GenericInstance).GenericType, false) + "<";
                int index = 0, last = (type as CoreModel.GenericInstance).TypeArguments.Count - 1;
                // The guard skips the do-while when there are no type arguments, which leaves
                // "Name<>".
                if (index <= last) do {
                    if (index != 0) result = result + ",";
                    result = result + GetTypeDisplayName((type as CoreModel.GenericInstance).TypeArguments[index],
                                    true);
                    index++;
                } while (index != last + 1);
                result = result + ">";
                return result;
            }
            if (type.IsUnmanagedPtr) return "^" + GetTypeDisplayName(type.SubType, true);
            if (type.IsArray) {
                if (type is BoundedArray) {
                    // Each dimension prints as "low..high", separated by ", ". For example, lows
                    // {0, 1} and highs {9, 5} with an element shown as Integer give "Integer[0..9,
                    // 1..5]". A dimension with no matching high bound prints only "low..".
                    int[] lowBounds = type.LowBounds, highBounds = type.HighBounds;
                    string result = GetTypeDisplayName(type.SubType, true) + "[";
                    int last = lowBounds.Length - 1;
                    int index = 0;
                    if (index <= last) do {
                        if (index != 0) result = result + ", ";
                        result = result + lowBounds[index] + "..";
                        if (index < highBounds.Length) result = result + highBounds[index];
                        index++;
                    } while (index != last + 1);
                    result = result + "]";
                    return result;
                }
                return GetTypeDisplayName(type.SubType, true) + "[]";
            }
            // By-reference types get the same "^" prefix as unmanaged pointers, so the two print
            // alike.
            if (type.IsByRef) return "^" + GetTypeDisplayName(type.SubType, true);
            // A nested type is prefixed with its enclosing type's text and returns here, so its
            // own name skips the backtick handling below.
            if (type.NestedIn != null) return GetTypeDisplayName(type.NestedIn, true) + "." + type.Name;
            name = type.Name;
            // A type without a name prints as an empty string.
            if (name == null) return "";
            // Only names containing a backtick are trimmed. "Dictionary`2" with parameters TKey
            // and TValue gives "Dictionary<TKey,TValue>", or just "Dictionary" when
            // withGenericParameters is false.
            if (type.GenericParameterCount != 0 && name.IndexOf('`') != -1) {
                name = name.Substring(0, name.IndexOf('`'));
                if (withGenericParameters) {
                    name = name + "<";
                    int index = 0, last = type.GenericParameterCount - 1;
                    if (index <= last) do {
                        if (index != 0) name = name + ",";
                        name = name + ((TypeReference)type.GetGenericParameter(index)).Name;
                        index++;
                    } while (index != last + 1);
                    name = name + ">";
                }
            }
            // "__Global" is replaced but the dot before it is kept. "MyNs.__Global" has 13
            // characters, and 13 - 9 + 1 = 5 keeps "MyNs.", giving "MyNs.<Global>".
            if (name.EndsWith(".__Global", System.StringComparison.InvariantCulture)) return name.Substring(0, name.Length - ".__Global".Length + 1) + "<Global>";
            return name;
        }

        /// <summary>
        /// Builds the description lazily: "Override from" plus the owner's display name, followed
        /// on a new line by the documentation summary looked up by memberId when one exists.
        /// </summary>
        protected override string IntGetDescription() {
            // Once built, the text is cached. While memberId is empty nothing is built, and null
            // is returned on every call.
            if (description != null) return description;
            if (!(string.IsNullOrEmpty(memberId))) {
                description = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Override from {0}", Helpers.GetDisplayTypeName(ownerType));
                string summary = CodeCompletion.CodeCompletionProvider.Documentation.GetSummary(memberId);
                // The summary is joined with CRLF and left out when the lookup gives null or an
                // empty string.
                if (!(string.IsNullOrEmpty(summary))) description = description + "\r\n" + summary;
            }
            return description;
        }

        /// <summary>
        /// ownerType must not be null, since its Provider is read straight away. className is only
        /// stored here, for CreateOverrideEntries.
        /// </summary>
        public MemberHint(TypeReference ownerType, CoreModel.MemberEntry member, string className) {
            // memberId and DisplayName start empty, so members whose kind has no case below (for
            // example fields) keep empty text and get no description.
            this.memberId = "";
            this.ownerType = ownerType;
            this.provider = ownerType.Provider;
            this.Kind = Operator.None;
            this.DisplayName = "";
            this.member = member;
            this.className = className;
            int count;
            CoreModel.IEventSymbol eventMember;
            Member method;
            System.Text.StringBuilder text;
            int first, index, last;
            IParameter parameter;
            switch (member.MemberType) {
            case System.Reflection.MemberTypes.Event:
                // Events get the id "E:Owner.Name" and a display line "Name : Type". The event
                // type is passed through the provider's InstantiateGenerics for ownerType first.
                this.Kind = Operator.Value30;
                eventMember = (CoreModel.IEventSymbol)member.Symbol;
                this.memberId = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                "E:{0}.{1}",
                                                ownerType.Name,
                                                member.Name);
                this.DisplayName = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                "{0} : {1}",
                                                member.Name,
                                                Helpers.GetDisplayTypeName(provider.InstantiateGenerics(ownerType,
                                                    eventMember.MemberType)));
                break;
            case System.Reflection.MemberTypes.Method:
            case System.Reflection.MemberTypes.Constructor:
                // Methods and constructors share this branch. The display line lists "name: type"
                // pairs in parentheses, for example "Add(a: Integer, b: Integer): Integer". With
                // no parameters the parentheses are left out, and a null result type adds no
                // suffix.
                this.Kind = Operator.Method;
                method = (Member)member.Symbol;
                count = method.ParameterCount; text = new System.Text.StringBuilder();
                text.AppendFormat("{0}", member.Name);
                if (count > 0) {
                    text.Append('(');
                    first = 0; last = count - 1;
                    index = first;
                    if (index <= last) do {
                        parameter = method.GetParameter(index); if (index > first) text.Append(", "); text.Append(parameter.Name); text.Append(": "); text.Append(Helpers.GetDisplayTypeName(provider.InstantiateGenerics(ownerType, parameter.Type))); index++;
                    } while (index != last + 1);
                    text.Append(')');
                }
                TypeReference returnType = method.Result.Type;
                if (returnType != null) {
                    text.Append(": "); text.Append(Helpers.GetDisplayTypeName(provider.InstantiateGenerics(ownerType, returnType)));
                }
                // The documentation id for methods comes from MemberInfo.GetClassName instead of
                // being formatted here.
                this.memberId = MemberInfo.GetClassName(ownerType, method, provider);
                this.DisplayName = text.ToString();
                break;
            case System.Reflection.MemberTypes.Property:
                // Properties show index parameter types in brackets and their accessors as " read"
                // and " write", for example "Items[Integer] : String read write". The id lists the
                // same types in parentheses, comma-separated without spaces, as in
                // "P:List.Items(Integer)".
                this.Kind = Operator.Property;
                CoreModel.IPropertyElement property = (CoreModel.IPropertyElement)member.Symbol; text = new System.Text.StringBuilder();
                System.Text.StringBuilder id = new System.Text.StringBuilder(); id.AppendFormat("P:{0}.{1}", ownerType.Name, member.Name);
                text.Append(member.Name);
                if (property.ParameterCount > 0) {
                    id.Append('('); text.Append('[');
                    last = property.ParameterCount - 1;
                    index = 0;
                    if (index <= last) do {
                        parameter = property.GetParameter(index); if (index > 0) {
                            text.Append(", "); id.Append(',');
                        }
                        // The id part uses this class's GetTypeDisplayName with generic parameter
                        // names, while the display part uses Helpers.GetDisplayTypeName.
                        text.Append(Helpers.GetDisplayTypeName(provider.InstantiateGenerics(ownerType, parameter.Type))); id.Append(GetTypeDisplayName(provider.InstantiateGenerics(ownerType, parameter.Type),
                                                        true)); index++;
                    } while (index != last + 1);
                    text.Append(']'); id.Append(')');
                }

                // The " read" and " write" markers follow ReadAccessor and ConstAccessor
                // respectively. The id is read out only after all index parameters have been
                // appended.
                text.Append(" : "); text.Append(Helpers.GetDisplayTypeName(provider.InstantiateGenerics(ownerType, property.Result.Type))); if (property.ReadAccessor != null) text.Append(" read"); if (property.ConstAccessor != null) text.Append(" write"); this.DisplayName = text.ToString(); this.memberId = id.ToString(); break;
            }
        }

        /// <summary>
        /// Only methods and constructors are compared by signature. Every other kind, and any item
        /// that is not a MemberInfo, never counts as a duplicate.
        /// </summary>
        public override bool IsDuplicateOf(CompletionItem other) {
            bool result = false;
            if (!(other is MemberInfo)) return result;
            MemberInfo item = (MemberInfo)other;
            // Both sides must be the same kind, and that kind must be Method or Constructor,
            // before the symbols are cast to Member and their signatures compared.
            if (item.Source.MemberType == member.MemberType && (member.MemberType == System.Reflection.MemberTypes.Method || member.MemberType == System.Reflection.MemberTypes.Constructor)) {
                if (Helpers.IsIdenticalSignature(provider, (TypeReference)null, (Member)item.Source.Symbol, (Member)member.Symbol, true, false)) return true;
            }
            return result;
        }

        /// <summary>
        /// Produces the code-generation entries for overriding this member. Entry 0 describes the
        /// member itself, and properties may add entries for a backing field, a getter or a setter.
        /// For a member kind with no case below, the method returns null.
        /// </summary>
        public Configuration.ParseOptions[] CreateOverrideEntries() {
            int count; string signature = ""; Configuration.ParseOptions[] entries = default;
            CoreModel.IEventSymbol eventMember; string typeName;
            object[] args;
            CodeCompletion.FieldMember field;
            Member method;
            System.Text.StringBuilder declaration, implementation, parameters, signatureText;
            int index, last;
            IParameter parameter;
            switch (member.MemberType) {
            // Events yield a single entry declared as "Name : Type; override;", with the id form
            // of the type as its signature.
            case System.Reflection.MemberTypes.Event: eventMember = (CoreModel.IEventSymbol)member.Symbol;
                entries = new Configuration.ParseOptions[1]; entries[0] = new Configuration.ParseOptions();
                entries[0].Label = member.Name; entries[0].Verbosity = Configuration.Verbosity.Value1;
                typeName = Helpers.GetDisplayTypeName(eventMember.MemberType);
                entries[0].Declaration = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} : {1}; override;", member.Name, typeName);
                entries[0].Signature = ToIdTypeName(typeName); break;
            // Fields yield a single entry "Name : Type;" with no override directive, typed by the
            // field's ResolvedType.
            case System.Reflection.MemberTypes.Field: field = (CodeCompletion.FieldMember)member.Symbol;
                entries = new Configuration.ParseOptions[1]; entries[0] = new Configuration.ParseOptions();
                entries[0].Label = member.Name;
                entries[0].Verbosity = Configuration.Verbosity.Field;
                typeName = Helpers.GetDisplayTypeName(field.ResolvedType);
                entries[0].Declaration = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} : {1};", member.Name, typeName);
                entries[0].Signature = ToIdTypeName(typeName); break;
            case System.Reflection.MemberTypes.Method:
            case System.Reflection.MemberTypes.Constructor: method = (Member)member.Symbol;
                entries = new Configuration.ParseOptions[1]; entries[0] = new Configuration.ParseOptions();
                // Unlike the display text built in the constructor, parameter and result types
                // here are not passed through InstantiateGenerics.
                count = method.ParameterCount; declaration = new System.Text.StringBuilder();
                // A constructor's declaration starts with "constructor" and its implementation
                // with "constructor C". A method uses its own name and "method C.Name".
                implementation = new System.Text.StringBuilder(); if (member.MemberType == System.Reflection.MemberTypes.Constructor) {
                    declaration.Append("constructor"); implementation.AppendFormat("constructor {0}", className);
                } else { declaration.AppendFormat("{0}", member.Name); implementation.AppendFormat("method {0}.{1}", className, member.Name); }
                entries[0].Label = member.Name;
                if (count > 0) {
                    parameters = new System.Text.StringBuilder(); signatureText = new System.Text.StringBuilder(); parameters.Append('(');
                    last = count - 1; index = 0;
                    if (index <= last) do {
                        // Parameters are separated by "; " and keep var or out in the text. The
                        // signature records only the id type of each, for example
                        // "@Integer:@String:" for an Integer and a String parameter.
                        parameter = method.GetParameter(index); if (index > 0) parameters.Append("; "); switch (parameter.Modifier) {
                        case ParameterMode.Var: parameters.Append("var "); break;
                        case ParameterMode.Out: parameters.Append("out "); break;
                        } typeName = Helpers.GetDisplayTypeName(parameter.Type); parameters.AppendFormat("{0}: {1}", parameter.Name, typeName); signatureText.AppendFormat("@{0}:", ToIdTypeName(typeName));
                        index++;
                    } while (index != last + 1);
                    parameters.Append(')'); declaration.Append(parameters.ToString()); implementation.Append(parameters.ToString());
                    // With no parameters the signature stays empty.
                    signature = signatureText.ToString();
                } TypeReference returnType = method.Result.Type;
                // ResultType is set only when the method has a result type. The declaration ends
                // with "; override;", and the implementation gets an empty begin/end body after a
                // header such as "method C.Add(a: Integer): Integer;".
                if (returnType != null) {
                    typeName = Helpers.GetDisplayTypeName(returnType); declaration.AppendFormat(": {0}", typeName); implementation.AppendFormat(": {0}", typeName);
                    entries[0].ResultType = ToIdTypeName(typeName);
                } declaration.Append("; override;"); entries[0].Verbosity = Configuration.Verbosity.Method; entries[0].Declaration = declaration.ToString(); entries[0].Signature = signature; implementation.Append(";\r\nbegin\r\nend;"); entries[0].Implementation = implementation.ToString(); break;
            case System.Reflection.MemberTypes.Property: CoreModel.IPropertyElement property = (CoreModel.IPropertyElement)member.Symbol;
                declaration = new System.Text.StringBuilder(); System.Text.StringBuilder getterDeclaration = new System.Text.StringBuilder(); System.Text.StringBuilder getterImplementation = new System.Text.StringBuilder(); System.Text.StringBuilder setterDeclaration = new System.Text.StringBuilder(); System.Text.StringBuilder setterImplementation = new System.Text.StringBuilder(); signatureText = new System.Text.StringBuilder();
                // Read access defaults to a backing field and write access to a setter method,
                // unless NodeContext.Options supplies other choices.
                bool canRead = property.ReadAccessor != null; bool canWrite = property.ConstAccessor != null; declaration.Append(member.Name); PropertyAccess readAccess = PropertyAccess.Field; if (NodeContext.Options != null) readAccess = NodeContext.Options.ReadAccess; PropertyAccess writeAccess = PropertyAccess.Method; if (NodeContext.Options != null) writeAccess = NodeContext.Options.WriteAccess;
                if (property.ParameterCount > 0) {
                    // Indexed properties use getter and setter methods whatever the options say,
                    // since the index parameters are copied into the accessor parameter lists
                    // below.
                    readAccess = PropertyAccess.Method; writeAccess = PropertyAccess.Method;
                } bool useAutoProperty = false; if (NodeContext.Options != null) useAutoProperty = NodeContext.Options.IsEnabled; if (property.ParameterCount == 0 && useAutoProperty && canRead && canWrite) {
                    // With the option enabled, a non-indexed property that can be both read and
                    // written drops both accessors. No read or write clause and no extra entries
                    // are then generated.
                    canRead = false; canWrite = false;
                } switch (readAccess) {
                // The getter is either a field "fName" or a method "method GetName" with the
                // implementation header "method C.GetName". A field setter needs no text of its
                // own.
                case PropertyAccess.Field:  getterDeclaration.AppendFormat("f{0}", member.Name); break;
                case PropertyAccess.Method: getterDeclaration.AppendFormat("method Get{0}", member.Name); getterImplementation.AppendFormat("method {0}.Get{1}", className,
                                                member.Name); break;
                } switch (writeAccess) {
                case PropertyAccess.Field: break;
                // The setter's parameter list is left open here; index parameters and then the
                // value parameter close it later.
                case PropertyAccess.Method: setterDeclaration.AppendFormat("method Set{0}(", member.Name); setterImplementation.AppendFormat("method {0}.Set{1}(", className,
                                                member.Name); break;
                } if (property.ParameterCount > 0) {
                    // Each index parameter "name: type" is copied into the property declaration
                    // and all four accessor texts, and its id type is added to signatureText.
                    declaration.Append('['); getterDeclaration.Append('('); getterImplementation.Append('(');
                    int propertyIndex, propertyLast;
                    propertyLast = property.ParameterCount - 1;
                    propertyIndex = 0;
                    if (propertyIndex <= propertyLast) do {
                        parameter = property.GetParameter(propertyIndex);
                        if (propertyIndex > 0) {
                            declaration.Append("; "); getterDeclaration.Append("; ");
                            getterImplementation.Append("; "); setterDeclaration.Append("; "); setterImplementation.Append("; ");
                        } string parameterType = Helpers.GetDisplayTypeName(parameter.Type); args = new object[2] {
                            parameter.Name,
                                                     parameterType
                        };
                        string parameterText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", args); declaration.Append(parameterText); getterDeclaration.Append(parameterText); getterImplementation.Append(parameterText); setterDeclaration.Append(parameterText); setterImplementation.Append(parameterText); args = new object[1] {
                            ToIdTypeName(parameterType)
                        };
                        signatureText.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "@{0}:", args); propertyIndex++;
                    } while (propertyIndex != propertyLast + 1);
                    declaration.Append(']'); getterDeclaration.Append(')');
                    // The setter texts end with "; " so the value parameter follows the index
                    // parameters.
                    getterImplementation.Append(')'); setterDeclaration.Append("; "); setterImplementation.Append("; ");
                } args = new object[1] {
                    Helpers.GetDisplayTypeName(property.Result.Type)
                }; typeName = string.Format(System.Globalization.CultureInfo.InvariantCulture, ": {0}", args); declaration.Append(typeName); args = new object[1] {
                    typeName
                };
                // typeName holds ": Type", and the getter declaration ends with it and a
                // semicolon. This gives "fCount: Integer;" for a field or "method GetCount:
                // Integer;" for a method.
                getterDeclaration.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                                "{0};",
                                args);
                if (readAccess == PropertyAccess.Method) { args = new object[1] {
                        typeName
                    }; getterImplementation.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                                            "{0};\r\nbegin\r\nend;", args); }
                if (writeAccess == PropertyAccess.Method) { args = new object[1] {
                        typeName
                    };
                    // The setter takes its value as "value: Type", closing the list opened
                    // earlier, as in "method SetCount(value: Integer);".
                    setterDeclaration.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                                    "value{0});", args); args = new object[1] {
                        typeName
                    }; setterImplementation.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                                            "value{0});\r\nbegin\r\nend;", args); }
                // Entry 0 is the property. A readable property adds one field or getter entry, and
                // a writable one adds a setter entry only when writing goes through a method.
                int entryCount = 1;
                int readIndex = -1, writeIndex = -1;
                // Example: a readable and writable Count of type Integer under the default choices
                // gives three entries. These are the property "Count: Integer read fCount write
                // SetCount; override;", the field "fCount: Integer;" at index 1 and the setter
                // "method SetCount(value: Integer);" at index 2.
                if (canRead) {
                    readIndex = entryCount; entryCount++;
                } if (canWrite && (writeAccess != PropertyAccess.Field)) {
                    writeIndex = entryCount; entryCount++;
                } entries = new Configuration.ParseOptions[entryCount];
                // Each read clause names the accessor created in its entry, " read fName" or "
                // read GetName", and that accessor entry gets private default visibility.
                entries[0] = new Configuration.ParseOptions(); if (canRead) switch (readAccess) {
                    case PropertyAccess.Field: args = new object[1] {
                        member.Name
                    }; declaration.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " read f{0}", args);
                        entries[readIndex] = new Configuration.ParseOptions(); args = new object[1] {
                            member.Name
                        };
                        entries[readIndex].Label = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                                        "f{0}",
                                                                        args); entries[readIndex].Verbosity = Configuration.Verbosity.Field;
                        entries[readIndex].DefaultVisibility = ScopeKind.Private;
                        entries[readIndex].Declaration = getterDeclaration.ToString(); entries[readIndex].Signature = ToIdTypeName(Helpers.GetDisplayTypeName(property.Result.Type));
                        break;
                    case PropertyAccess.Method: args = new object[1] {
                        member.Name
                    }; declaration.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " read Get{0}", args);
                        entries[readIndex] = new Configuration.ParseOptions(); args = new object[1] {
                            member.Name
                        };
                        entries[readIndex].Label = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                        "Get{0}",
                                                        args); entries[readIndex].Verbosity = Configuration.Verbosity.Method;
                        entries[readIndex].DefaultVisibility = ScopeKind.Private;
                        // The getter method's signature is signatureText as it stands now, which
                        // holds only the index parameters.
                        entries[readIndex].Declaration = getterDeclaration.ToString(); entries[readIndex].Implementation =
                                getterImplementation.ToString(); entries[readIndex].Signature = signatureText.ToString();
                        entries[readIndex].ResultType = ToIdTypeName(Helpers.GetDisplayTypeName(property.Result.Type));
                        break;
                }
                // entries[0] takes the same parameter-only signature and the property type as
                // ResultType. This must happen before the setter case below appends the value type
                // to signatureText.
                entries[0].Signature = signatureText.ToString(); string resultTypeName = ToIdTypeName(Helpers.GetDisplayTypeName(property.Result.Type)); entries[0].ResultType = resultTypeName; if (canWrite) switch (writeAccess) {
                    // A field write clause reuses "fName" and adds no entry of its own.
                    case PropertyAccess.Field: args = new object[1] {
                        member.Name
                    }; declaration.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " write f{0}", args);
                        break;
                    case PropertyAccess.Method: args = new object[1] {
                        member.Name
                    }; declaration.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " write Set{0}", args);
                        entries[writeIndex] = new Configuration.ParseOptions(); args = new object[1] {
                            member.Name
                        };
                        entries[writeIndex].Label = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                        "Set{0}",
                                                        args); entries[writeIndex].Verbosity = Configuration.Verbosity.Method;
                        entries[writeIndex].DefaultVisibility = ScopeKind.Private;
                        entries[writeIndex].Declaration = setterDeclaration.ToString(); entries[writeIndex].Implementation = setterImplementation.ToString();
                                                        args = new object[1] {
                                                            resultTypeName
                        };
                        // Only the setter's signature gets the value type appended, for example
                        // "@Integer:" for a non-indexed Integer property.
                        signatureText.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                                        "@{0}:", args); entries[writeIndex].Signature = signatureText.ToString(); break;
                } declaration.Append("; override;"); entries[0].Label = member.Name; entries[0].Verbosity = Configuration.Verbosity.Property; entries[0].Declaration = declaration.ToString(); break;
            } return entries;
        }

        /// <summary>
        /// Returns the member entry given to the constructor.
        /// </summary>
        public CoreModel.MemberEntry Symbol {get{ return member;}}
    }
}
