using DebugProperties;
using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;

internal class ParsedExpression : Microsoft.VisualStudio.Debugger.Interop.IDebugParsedExpression {
    /// <summary>
    /// HRESULT returned by AssignValue for every refusal: null inputs, constants, unsupported
    /// types, a non-string source for a String target, or a missing function object.
    /// </summary>
    private const int E_FAIL = -2147467259;

    /// <summary>
    /// Type codes produced by ClassifyType. They also serve as NumericValue kinds, because
    /// EvaluateBinary stores GetSuperType results and TypeBoolean in NumericValue.Kind. TypeUnknown
    /// (-1) covers a null type and any type that is not recognised.
    /// </summary>
    private const int TypeUnknown = -1;
    private const int TypeVoid = 0;
    private const int TypeBoolean = 1;
    private const int TypeChar = 2;
    private const int TypeSByte = 3;
    private const int TypeByte = 4;
    private const int TypeInt16 = 5;
    private const int TypeUInt16 = 6;
    private const int TypeInt32 = 7;
    private const int TypeUInt32 = 8;
    private const int TypeInt64 = 9;
    private const int TypeUInt64 = 10;
    private const int TypeSingle = 11;
    private const int TypeDouble = 12;
    private const int TypeString = 13;
    private const int TypeIntPtr = 15;
    private const int TypeUIntPtr = 16;
    private const int TypeObject = 18;
    private const int TypeArray = 202;
    private const int TypeEnum = 203;

    /// <summary>
    /// Primitive object codes passed to CreatePrimitiveObject. CreateArgumentObject uses one code
    /// for each primitive kind, and ObjectTypeNull builds the null object for both arguments and
    /// string assignment.
    /// </summary>
    private const uint ObjectTypeBoolean = 0;
    private const uint ObjectTypeChar = 1;
    private const uint ObjectTypeSByte = 2;
    private const uint ObjectTypeByte = 3;
    private const uint ObjectTypeInt16 = 4;
    private const uint ObjectTypeUInt16 = 5;
    private const uint ObjectTypeInt32 = 6;
    private const uint ObjectTypeUInt32 = 7;
    private const uint ObjectTypeInt64 = 8;
    private const uint ObjectTypeUInt64 = 9;
    private const uint ObjectTypeSingle = 10;
    private const uint ObjectTypeDouble = 11;
    private const uint ObjectTypeNull = 13;
    private const uint ObjectTypeClass = 14;

    /// <summary>
    /// Bit masks tested against the results of GetKind. Some are multi-bit masks: a test with (kind
    /// &amp; mask) != 0 succeeds when any of their bits is set. KindMethodFilter is passed to
    /// EnumFields as a filter by FindMethods, and GetFieldCategory tests KindMethodOrSetter,
    /// KindPropertyGetter/KindProperty and KindVariable in that order.
    /// </summary>
    private const uint KindSymbol = 0x2;
    private const uint KindClass = 0x40;
    private const uint KindInterface = 0x80;
    private const uint KindValueType = 0x130;
    private const uint KindArray = 0x200;
    private const uint KindMethod = 0x400;
    private const uint KindEnum = 0x2000;
    private const uint KindProperty = 0x100000;
    private const uint KindInnerClass = 0x200000;
    private const uint KindDataMember = 0x1000002;
    private const uint KindMethodFilter = 0x1000401;
    private const uint KindVariable = 0x0F000000;
    private const uint KindThis = 0x8000000;
    private const uint KindGlobal = 0x10000000;
    private const uint KindPropertyGetter = 0x20000000;
    private const uint KindMethodOrSetter = 0x40000400;

    /// <summary>
    /// Modifier bits read from the dwModifiers of a field's info. ModAll is the modifier mask
    /// handed to EnumFields by FindMethods and FindFields, so a lookup is not narrowed by access or
    /// static-ness.
    /// </summary>
    private const uint ModPublic = 0x2;
    private const uint ModProtected = 0x4;
    private const uint ModPrivate = 0x8;
    private const uint ModStatic = 0x20;
    private const uint ModConstant = 0x40;
    private const uint ModVolatile = 0x100;
    private const uint ModSynchronized = 0x800;
    private const uint ModVirtual = 0x1000;
    private const uint ModFinal = 0x4000;
    private const uint ModAll = 0x7FFFFFFF;

    /// <summary>
    /// Attribute bits of the Constants enumeration. ToConstants and FromConstants translate between
    /// these and the separate modifier and kind flags above.
    /// </summary>
    private const ulong AttribReadOnly = 0x10;
    private const ulong AttribPublic = 0x20000;
    private const ulong AttribPrivate = 0x40000;
    private const ulong AttribProtected = 0x80000;
    private const ulong AttribFinal = 0x100000;
    private const ulong AttribGlobal = 0x2000000;
    private const ulong AttribStatic = 0x4000000;
    private const ulong AttribVirtual = 0x200000000;
    private const ulong AttribConstant = 0x400000000;
    private const ulong AttribSynchronized = 0x800000000;
    private const ulong AttribVolatile = 0x1000000000;
    private const ulong AttribData = 0x10000000000;
    private const ulong AttribMethod = 0x20000000000;
    private const ulong AttribProperty = 0x40000000000;
    private const ulong AttribClass = 0x80000000000;
    private const ulong AttribBaseClass = 0x100000000000;
    private const ulong AttribInterface = 0x200000000000;
    private const ulong AttribInnerClass = 0x400000000000;

    /// <summary>
    /// EvalReturnValue and EvalNoSideEffects are flag bits given to Evaluate; EvalNoSideEffects is
    /// also tested against EvalFlags in ResolveMember to refuse real method calls. The two timeouts
    /// are handed to Evaluate: one for calls made by InvokeMethod and a shorter one for
    /// CallToString.
    /// </summary>
    private const uint EvalReturnValue = 2;
    private const uint EvalNoSideEffects = 4;
    private const uint PropertyInfoValue = 8;
    private const uint ParseExpressionFlag = 1;
    private const uint FunctionTimeout = 10000;
    private const uint ToStringTimeout = 5000;

    /// <summary>
    /// Status codes from Evaluate that InvokeMethod maps to specific results. Any other nonzero
    /// status becomes an error text that carries the code in hex.
    /// </summary>
    private const int EvalStatusNoResult = 1250070;
    private const int EvalStatusAborted = 1250073;
    private const int EvalStatusNoContext = 262146;
    private const int EvalStatusNoFunctionEval = 1250056;

    /// <summary>
    /// Set by EvaluateSync from its dwEvalFlags argument; read by ResolveMember before it invokes
    /// methods.
    /// </summary>
    internal Microsoft.VisualStudio.Debugger.Interop.enum_EVALFLAGS EvalFlags;
    /// <summary>
    /// Read by FormatValue: 16 gives $hex and 2 gives %binary; anything else prints decimal. The
    /// service constructor sets 10.
    /// </summary>
    internal uint Radix;
    internal uint fArrIndex;
    internal Microsoft.VisualStudio.Debugger.Interop.enum_PARSEFLAGS ParseFlags;
    /// <summary>
    /// Debugger services. One constructor sets them up front, and EvaluateSync replaces them on
    /// each evaluation, so every lookup uses the context of the latest call.
    /// </summary>
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugSymbolProvider SymbolProvider;
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugAddress Address;
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugBinder Binder;
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugBinder3 Binder3;
    internal Microsoft.VisualStudio.Debugger.Interop.IEEVisualizerServiceProvider VisualizerServiceProvider;
    /// <summary>
    /// Source text given to the parsing constructor. EvaluateSync tokenizes it and names the result
    /// after it.
    /// </summary>
    private string expressionText;
    /// <summary>
    /// Pair array (formal0, actual0, formal1, actual1, ...) for the current frame, built by
    /// InitGenericContext. It stays null when the frame is not generic or the counts do not line
    /// up.
    /// </summary>
    private Microsoft.VisualStudio.Debugger.Interop.IDebugField[] genericContext;
    /// <summary>
    /// Shared empty array that FindMethods returns on every failure, so callers can test Length
    /// without checking for null.
    /// </summary>
    private static Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField[] noMethods = new Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField[0];
    /// <summary>
    /// Reset by EvaluateSync and set by ResolveMember. When the result is an ObjectFieldProperty it
    /// is copied to HasChildren, so a member access or call result can be expanded.
    /// </summary>
    private bool memberResolved = false;
    /// <summary>
    /// Lazily filled by GetUsedNamespaces; once set, even to an empty array, it is not reloaded.
    /// </summary>
    private string[] usedNamespaces;
    /// <summary>
    /// Parallel arrays filled once by LoadLocals: locals first, then parameters, with names
    /// normalized for FindLocal.
    /// </summary>
    private bool localsLoaded = false;
    private string[] localNames;
    private Microsoft.VisualStudio.Debugger.Interop.IDebugField[] localFields;
    /// <summary>
    /// One tokenizer shared by all parse methods. Each parse method leaves it on the first token
    /// after what it consumed, and callers rely on that to see the next operator.
    /// </summary>
    private Tokenizer tokenizer = new Tokenizer();

    /// <summary>
    /// Takes the services up front and builds the generic context at once. The radix starts at 10
    /// and there is no expression text, so EvaluateSync is not meaningful on this instance until
    /// text is supplied elsewhere.
    /// </summary>
    public ParsedExpression(Microsoft.VisualStudio.Debugger.Interop.IDebugAddress aAddress, Microsoft.VisualStudio.Debugger.Interop.IDebugBinder aBinder, Microsoft.VisualStudio.Debugger.Interop.IDebugSymbolProvider aSymProvider, Microsoft.VisualStudio.Debugger.Interop.IDebugBinder3 aBinder3, Microsoft.VisualStudio.Debugger.Interop.IEEVisualizerServiceProvider aEEServiceProvider) {
        Radix = 10;
        Address = aAddress;
        Binder = aBinder;
        Binder3 = aBinder3;
        SymbolProvider = aSymProvider;
        VisualizerServiceProvider = aEEServiceProvider;
        InitGenericContext();
    }

    /// <summary>
    /// Holds only the text, flags and radix. The symbol provider, address and binder arrive later
    /// through EvaluateSync; EvaluateAssignment creates instances this way.
    /// </summary>
    public ParsedExpression(Microsoft.VisualStudio.Debugger.Interop.enum_PARSEFLAGS aParseFlags, uint aRadix, string aText) {
        expressionText = aText;
        ParseFlags = aParseFlags;
        Radix = aRadix;
    }

    ///<summary>Check possible generic context.</summary>
    private void InitGenericContext() {
        // Pairs each formal generic parameter of the current class and method with the actual type
        // argument the binder reports for the frame. Without Binder3 the method leaves
        // genericContext as it was.
        if (Binder3 == null)
            return;

        uint cArgs;
        Microsoft.VisualStudio.Debugger.Interop.IDebugContainerField cntr;
        Microsoft.VisualStudio.Debugger.Interop.IDebugClassField cls;
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldDefinition iClassGen;
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[] aClassGen;
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[] aMethodGen;
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField genParam;

        // A frame with no type arguments is not generic; nothing is built.
        Binder3.GetTypeArgumentCount(out cArgs);
        if (cArgs == 0)
            return;
        var aActFld = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[cArgs];
        Binder3.GetTypeArguments(0, cArgs, aActFld, out cArgs);
        // GetTypeArguments reports through cArgs how many it actually filled. The array is trimmed
        // to that count so the later length comparison and pairing loop see only real entries.
        if (cArgs < aActFld.Length) {
            var trimmed = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[cArgs];
            System.Array.Copy(aActFld, trimmed, cArgs);
            aActFld = trimmed;
        }

        // The container at the address is expected to be the executing method, and that method's
        // container is its class. If it is not a method, cls stays null and no context is built.
        SymbolProvider.GetContainerField(Address, out cntr);
        var mthd = cntr as Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField;
        if (mthd != null) {
            cntr = null;
            mthd.GetContainer(out cntr);
            cls = cntr as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField;
        } else
            cls = null;

        // Both the method and its class are needed, because the actual arguments cover the class
        // parameters and the method parameters together.
        if (mthd != null && cls != null) {
            iClassGen = cls as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldDefinition;
            if (iClassGen != null) {
                // TypeParamCount takes the count by ref, so cArgs, which still holds the number of
                // actual arguments, is reset before the call.
                cArgs = 0;
                iClassGen.TypeParamCount(ref cArgs);
                if (cArgs > 0) {
                    aClassGen = new Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[cArgs];
                    iClassGen.GetFormalTypeParams(cArgs, aClassGen, ref cArgs);
                }
                else
                    aClassGen = new Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[0];
            } else
                aClassGen = new Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[0];

            var iMethodGen = mthd as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldDefinition;
            if (iMethodGen != null) {
                iMethodGen.TypeParamCount(ref cArgs);
                if (cArgs > 0) {
                    aMethodGen = new Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[cArgs];
                    iMethodGen.GetFormalTypeParams(cArgs, aMethodGen, ref cArgs);
                }
                else
                    aMethodGen = new Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[0];
            } else
                aMethodGen = new Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[0];

            // Pairs are built only when the total of formal parameters equals the actual count,
            // otherwise genericContext stays null. The actual list is read as class parameters
            // first, then method parameters. Example: class C<T> with method M<U> running as
            // C<Int32>.M<String>: aActFld = [Int32, String], aClassGen = [T], aMethodGen = [U], so
            // genericContext = [T, Int32, U, String].
            if (aActFld.Length == aMethodGen.Length + aClassGen.Length) {
                genericContext = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[aActFld.Length * 2];
                for (int uIxPar = 0; uIxPar < aActFld.Length; uIxPar++) {
                    if (uIxPar < aClassGen.Length)
                        genParam = aClassGen[uIxPar];
                    else
                        genParam = aMethodGen[uIxPar - aClassGen.Length];
                    // Even slots hold the formal parameter, odd slots the actual type.
                    // SubstituteGenericType and IsSameGenericParam rely on this layout.
                    genericContext[uIxPar*2] = genParam;
                    genericContext[uIxPar*2+1] = aActFld[uIxPar];
                }
            }
        }
    }

    ///<summary>Translate formal parameter into actual record.</summary>
    public Microsoft.VisualStudio.Debugger.Interop.IDebugField SubstituteGenericType(Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs, Microsoft.VisualStudio.Debugger.Interop.IDebugField aField) {
        // Maps a possibly generic type to its actual type using the pair array. Arrays, bare
        // generic parameters and constructed generic types are handled; anything else comes back
        // unchanged. A null pair array means no substitution at all.
        if (aGenericArgs == null) 
            return aField;

        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField gp;
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldDefinition gd;
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldInstance gi;
        uint cCnt;
        Microsoft.VisualStudio.Debugger.Interop.IDebugField[] abInst;
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[] abRGen;
        bool fAnyTypeArgumentRedefined;

        // Check match formal parameters to extract its actual type 
        var fArray = aField as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField;
        // For an array the element type is substituted recursively. A new array type of the same
        // rank is built only when the element actually changed, so T[] with pairs [T, Int32]
        // becomes Int32[], while Int32[] is returned as the same object.
        if (fArray != null) {
            Microsoft.VisualStudio.Debugger.Interop.IDebugField elementType;
            fArray.GetElementType(out elementType);
            uint cRank;
            fArray.GetRank(out cRank);

            var iElement = SubstituteGenericType(aGenericArgs, elementType);
            // Identity comparison: unchanged elements keep the original array field, so callers
            // can compare results by reference.
            if (iElement != null && iElement != elementType) {
                var fBuilder = SymbolProvider as Microsoft.VisualStudio.Debugger.Interop.IDebugTypeFieldBuilder2;
                fBuilder.CreateArrayOfType(iElement, cRank, out elementType);
                return elementType;
            } else
                return aField;
        }

        // A bare generic parameter is searched in the even slots, stepping by two; the first
        // matching formal yields the actual type in the next slot. A parameter with no pair is
        // returned unchanged.
        gp = aField as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField;
        if(gp!=null) {
            for (int index=0; index<aGenericArgs.Length/2; index++)
                if (IsSameGenericParam(gp, aGenericArgs[index*2] as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField))
                    return aGenericArgs[index*2+1];
            return aField;
        }

        // A constructed generic type must expose both the definition and instance interfaces. Each
        // of its formal parameters is looked up in the pairs, and a match replaces the type
        // argument at the same position.
        gd = aField as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldDefinition;
        gi = aField as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldInstance;
        if (gd != null && gi != null) {
            cCnt = 0;
            gd.TypeParamCount(ref cCnt);
            if (cCnt == 0)
                return aField;
            abInst = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[cCnt];
            abRGen = new Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[cCnt];
            // Both calls update cCnt by ref. The arrays keep the size from TypeParamCount, so the
            // loop walks every formal slot.
            gd.GetFormalTypeParams(cCnt, abRGen, ref cCnt);
            gi.GetTypeArguments(cCnt, abInst, ref cCnt);
            fAnyTypeArgumentRedefined = false;
            for(int index=0; index<abRGen.Length; index++) {
                var iTypeArgument = SubstituteGenericType(aGenericArgs, abRGen[index]);
                if (iTypeArgument != null && iTypeArgument != abRGen[index]) {
                    fAnyTypeArgumentRedefined = true;
                    abInst[index] = iTypeArgument;
                }
            }

            // ConstructInstantiation runs only when some argument changed; otherwise aField is
            // returned as received.
            if(fAnyTypeArgumentRedefined)
                gd.ConstructInstantiation((uint)abInst.Length, abInst, out aField);
        }

        return aField;
    }

    ///<summary>Whether formal field represents its generic parameter.</summary>
    private bool IsSameGenericParam(Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField aFirst, Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField aSecond) {
        // Either side null counts as different. IsSameGenericParam is called with the result of an
        // 'as' cast, so a non-parameter slot yields false.
        if (aFirst==null || aSecond==null)
            return false;
        Microsoft.VisualStudio.Debugger.Interop.IDebugField firstOwner;
        aFirst.GetOwner(out firstOwner);
        Microsoft.VisualStudio.Debugger.Interop.IDebugField secondOwner;
        aSecond.GetOwner(out secondOwner);
        // Parameters owned by a method are matched by owner method and position, because two
        // method parameters are only the same if they belong to the same method and sit at the
        // same index. Equal reports a match as 0.
        if(firstOwner is Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField) {
            if(!(secondOwner is Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField))
                return false;
            uint firstIndex;
            aFirst.GetIndex(out firstIndex);
            uint secondIndex;
            aSecond.GetIndex(out secondIndex);
            return firstOwner.Equal(secondOwner)==0 && firstIndex==secondIndex;
        }
        // Class-owned parameters are compared directly, again treating 0 from Equal as a match.
        return aFirst.Equal(aSecond)==0;
    }

    ///<summary>Associate generic paramets with its values in the instance.</summary>
    public Microsoft.VisualStudio.Debugger.Interop.IDebugField[] GetGenericArguments(Microsoft.VisualStudio.Debugger.Interop.IDebugField aField) {
        // Builds the pair array for a constructed generic type, in the same layout as
        // genericContext. Example: a type with formals K, V constructed as <String, Int32> gives
        // [K, String, V, Int32]. It returns null when the field is not both a definition and an
        // instance or has no type arguments.
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldInstance gi =  aField as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldInstance; 
        Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldDefinition gd =  aField as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldDefinition;
        if (gi==null || gd==null)
            return null;
        uint cCnt=0;
        gi.TypeArgumentCount(ref cCnt);
        if (cCnt==0)
            return null;
        var abRGen = new Microsoft.VisualStudio.Debugger.Interop.IDebugGenericParamField[cCnt];
        var abInst = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[cCnt];
        gd.GetFormalTypeParams(cCnt, abRGen, ref cCnt);
        gi.GetTypeArguments(cCnt, abInst, ref cCnt);
        // Sized from cCnt as updated by GetTypeArguments, so only returned arguments are paired.
        var aGenFlds = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[cCnt*2];
        for (int index=0; index<cCnt; index++) {
            aGenFlds[index*2] = abRGen[index];
            aGenFlds[index*2+1] = abInst[index];
        }
        return aGenFlds;
    }

    /// <summary>
    /// Null when InitGenericContext could not pair the frame's arguments; callers pass it to
    /// SubstituteGenericType, which then leaves types unchanged.
    /// </summary>
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugField[] GetGenericContext() {
        return genericContext;
    }
    
    ///<summary>Create a Debugger object (record instance) for the value.</summary>
    private Microsoft.VisualStudio.Debugger.Interop.IDebugObject CreateArgumentObject(Microsoft.VisualStudio.Debugger.Interop.IDebugFunctionObject regExpr, PropertyBase exValue, bool valueType) {
        // Turns an evaluator value into a debuggee object that InvokeMethod can pass as an
        // argument or as the instance. ClassifyType's array and interface outputs are not needed
        // and both go into y.
        bool y;
        int iState = ClassifyType(exValue.GetMyType(), out y, out y);

        object oCs = null;
        Microsoft.VisualStudio.Debugger.Interop.IDebugObject aObj = null;
        Microsoft.VisualStudio.Debugger.Interop.IDebugClassField classField;
        // A literal (ValueProperty) carries a raw .NET value. Other primitive-typed values are
        // read from the debuggee with GetValue, and anything else reuses the debuggee object bound
        // to the value.
        if (exValue is ValueProperty)
            oCs = ((ValueProperty)exValue).RawValue;
        else
            switch (iState) {
                case TypeBoolean:
                case TypeChar:
                case TypeSByte:
                case TypeByte:
                case TypeInt16:
                case TypeUInt16:
                case TypeInt32:
                case TypeUInt32:
                case TypeInt64:
                case TypeUInt64:
                case TypeSingle:
                case TypeDouble:
                case TypeString:
                    oCs = GetValue(exValue);
                    break;
                default:
                    aObj = GetObject(exValue);
                    break;
         }

        // A value-type object requested with valueType set is copied: a new instance is created
        // without a constructor and the source object's bytes are written into it, so the call
        // receives a separate object with the same contents.
        if (aObj != null)
            if (valueType && exValue.IsValueType) {
                Microsoft.VisualStudio.Debugger.Interop.IDebugObject itmType;
                regExpr.CreateObjectNoConstructor(exValue.GetMyType(), out itmType);
                uint size;
                aObj.GetSize(out size);
                var assign = new byte[size];
                aObj.GetValue(assign, size);
                // The copy uses the size reported by the source object for both the read and the
                // write.
                itmType.SetValue(assign, size);
                return itmType;
            }

        if (aObj != null)
            return aObj;

        // A null raw value, such as a nil literal or a null read, becomes the debuggee null
        // object. Otherwise each primitive code builds either an instance of its System class
        // (valueType) or a plain primitive object, then writes the value's bytes at that type's
        // width.
        if (oCs == null)
          regExpr.CreatePrimitiveObject(ObjectTypeNull, out aObj);
        else
            switch (iState) {
                case TypeString:
                    regExpr.CreateStringObject((string)oCs, out aObj);
                    break;

                case TypeChar:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.Char", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeChar, out aObj);
                    // Each case writes exactly the type's width in bytes; the unboxing cast
                    // requires the raw value to be of that exact .NET type.
                    aObj.SetValue(System.BitConverter.GetBytes((char)oCs), 2);
                    break;

                case TypeBoolean:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.Boolean", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeBoolean, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((bool)oCs),1);
                    break;

                case TypeSByte:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.SByte", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeSByte, out aObj);
                    // The sbyte is widened to short for GetBytes and only the first byte is
                    // written. Example: -1 gives bytes FF FF, and one byte FF is stored.
                    aObj.SetValue(System.BitConverter.GetBytes((short)(sbyte)oCs), 1);
                    break;

                case TypeInt16:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.Int16", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeInt16, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((short)oCs), 2);
                    break;

                case TypeInt32:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.Int32", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeInt32, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((int)oCs), 4);
                    break;

                case TypeInt64:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.Int64", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeInt64, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((long)oCs), 8);
                    break;

                case TypeByte:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.Byte", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeByte, out aObj);
                    // Byte follows the same pattern as SByte: widened to short, one byte written.
                    aObj.SetValue(System.BitConverter.GetBytes((short)(byte)oCs), 1);
                    break;

                case TypeUInt16:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.UInt16", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeUInt16, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((ushort)oCs), 2);
                    break;

                case TypeUInt32:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.UInt32", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeUInt32, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((uint)oCs), 4);
                    break;

                case TypeUInt64:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.UInt64", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeUInt64, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((ulong)oCs), 8);
                    break;

                case TypeSingle:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.Single", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeSingle, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((float)oCs), 4);
                    break;

                case TypeDouble:
                    if (valueType) {
                        SymbolProvider.GetClassTypeByName("System.Double", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out classField);
                        regExpr.CreateObjectNoConstructor(classField, out aObj);
                    } else
                        regExpr.CreatePrimitiveObject(ObjectTypeDouble, out aObj);
                    aObj.SetValue(System.BitConverter.GetBytes((double)oCs), 8);
                    break;
            }

        return aObj;
    }

    ///<summary>Evaluate a method and build the result object.</summary>
    internal PropertyBase InvokeMethod(PropertyBase aOwner, Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs, uint aEvalFlags, Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField aMethod, PropertyBase[] aArgs) {
        // Calls a method in the debuggee and wraps the outcome as a property. With no binder
        // nothing can be bound, so null is returned.
        if (Binder == null)
            return null;

        BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO aInfo;
        ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aMethod).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_MODIFIERS, out aInfo);
        // Static-ness comes from the method's modifiers and decides whether slot 0 of the argument
        // array is reserved for the instance.
        var isStatic = ((uint)aInfo.dwModifiers & ModStatic) != 0;
        Microsoft.VisualStudio.Debugger.Interop.IDebugObject[] callArgs;
        Microsoft.VisualStudio.Debugger.Interop.IDebugObject funcObject;
        Microsoft.VisualStudio.Debugger.Interop.IDebugField resultType;

        // A static method is bound with no object and callArgs holds only the arguments.
        if (isStatic) {
            callArgs = new Microsoft.VisualStudio.Debugger.Interop.IDebugObject[aArgs==null?0:aArgs.Length];
            Binder.Bind(null, aMethod, out funcObject);
        }
        else {
            // An instance call reserves slot 0. Owners of a primitive type have no debuggee object
            // to bind, so slot 0 stays null here and is built below once a function object exists
            // to create it with.
            callArgs = new Microsoft.VisualStudio.Debugger.Interop.IDebugObject[1+(aArgs==null?0:aArgs.Length)];
            bool y;
            switch (ClassifyType(aOwner.GetMyType(), out y, out y)) {
                case TypeBoolean:
                case TypeChar:
                case TypeSByte:
                case TypeByte:
                case TypeInt16:
                case TypeUInt16:
                case TypeInt32:
                case TypeUInt32:
                case TypeInt64:
                case TypeUInt64:
                case TypeSingle:
                case TypeDouble:
                case TypeString:
                    break;
                default:
                    callArgs[0] = GetObject(aOwner);
                    break;
            }
            Binder.Bind(callArgs[0], aMethod, out funcObject);
        }

        // Ensure that call to method is a function
        var regExpr = funcObject as Microsoft.VisualStudio.Debugger.Interop.IDebugFunctionObject;
        var function2 = funcObject as Microsoft.VisualStudio.Debugger.Interop.IDebugFunctionObject2;
        if (regExpr == null || function2 == null)
            return null;

        // An instance is synthesized when none was bound (primitive owner) or when a value-type
        // owner calls a virtual method. Example: ToString on an Int32 local holding 5:
        // ClassifyType gives TypeInt32, slot 0 is null, and CreateArgumentObject builds a
        // System.Int32 object holding 05 00 00 00.
        if (!isStatic && aOwner!=null && (callArgs[0]==null 
          || aOwner.IsValueType && ((uint)aInfo.dwModifiers & ModVirtual)!=0)) {
          callArgs[0] = CreateArgumentObject(regExpr, aOwner, ((uint)aInfo.dwModifiers & ModVirtual)!=0);
          if(callArgs[0]==null)
            return null;
        }

        // Align method parameters with available args
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields iParams;
        // Declared parameters are fetched so each argument can be matched with its parameter type.
        // iFldCount receives the count here and is later reused for the parameter kind.
        aMethod.EnumArguments(out iParams);
        Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aFlds = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[aArgs==null?0:aArgs.Length];
        uint iFldCount=0;
        if(aFlds!=null)
            iParams.Next((uint)aFlds.Length, aFlds, ref iFldCount);
        for (var index=0; index<(aArgs==null?0:aArgs.Length); index++) {
            bool valueType = false;

            // A value-type argument is created as an object of its own System class only when the
            // declared parameter is not itself a value type. Example: an Int32 passed to an Object
            // parameter becomes a System.Int32 instance, while an Int32 parameter gets a plain
            // primitive.
            if (aArgs[index].IsValueType && aFlds[index]!=null) {
                Microsoft.VisualStudio.Debugger.Interop.IDebugField fld = GetClassField(aFlds[index]);
                fld.GetKind(out iFldCount);
                valueType = true;
                // A parameter whose kind has any value-type bit takes the primitive form.
                if ((iFldCount & KindValueType)!=0) {
                  valueType = false;
                } else {
                  // A parameter whose base class is System.ValueType is also a value type and
                  // takes the primitive form. The owner's pairs resolve generic bases, or the
                  // frame's pairs when there is no owner.
                  fld = GetBaseClass(fld, aOwner == null ? genericContext : aOwner.GetMyGenInfo());
                  if(fld!=null) {
                    BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO fInfo;
                    ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)fld).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out fInfo);
                    if(fInfo.bstrName == "System.ValueType")
                        valueType = false;
                  }
                }
            }
            var oArg = CreateArgumentObject(regExpr, aArgs[index], valueType);

            if (oArg == null)
                return null;
            // Instance calls shift arguments by one because slot 0 holds the instance.
            callArgs[(isStatic?0:1)+index] = oArg;
        }

        // Evaluate method on function object with given parameters
        int eval;
        // An empty argument list is passed as null with a count of zero, never as an empty array.
        if (callArgs.Length == 0)
            eval = function2.Evaluate(null, System.IntPtr.Zero, aEvalFlags, FunctionTimeout, out funcObject);
        else
            eval = function2.Evaluate(callArgs, (System.IntPtr)callArgs.Length, aEvalFlags, FunctionTimeout, out funcObject);
        // The result type is the runtime type of the returned object, falling back to the declared
        // return type. Generic parameters are then resolved with the frame's pairs for unowned
        // calls or the caller's pairs otherwise.
        Binder.ResolveRuntimeType(funcObject, out resultType);

        if (resultType == null)
            aMethod.GetType(out resultType);
        // A call with no owner comes from the current frame, so the frame's generic context
        // applies.
        if (aOwner == null)
            resultType = SubstituteGenericType(genericContext, resultType);
        else
            resultType = SubstituteGenericType(aGenericArgs, resultType);

        // 0 returns the result object. The no-result status returns null, and an aborted
        // evaluation returns a message value. The no-context and no-function-eval statuses return
        // a read-only property. Any other code returns an error text with the code in hex: E_FAIL
        // would show as 80004005.
        switch (eval) {
            case 0:
                return new ObjectFieldProperty(this, aMethod, aOwner, funcObject, resultType, genericContext);

            case EvalStatusNoResult:
                return null;

            // The abort message is a ValueProperty, so later operators in EvaluateBinary pass it
            // through unchanged as a RawTextValue.
            case EvalStatusAborted:
                return new ValueProperty(this, "", new RawTextValue(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEFunctionEvaluationAborted));

            // When the debuggee cannot run the function, a read-only property is returned instead,
            // built over the result type; IgnoreStatic is applied to it.
            case EvalStatusNoContext:
            case EvalStatusNoFunctionEval:
                ReadOnlyFieldProperty readOnly;
                if (aOwner == null) {
                    readOnly = new ReadOnlyFieldProperty(this, resultType, aOwner, funcObject, resultType, genericContext);
                } else {
                    readOnly = new ReadOnlyFieldProperty(this, resultType, aOwner, funcObject, resultType, aOwner.GetMyGenInfo());
                }
                readOnly.IgnoreStatic();
                return readOnly;

            // eval.ToString("x") prints the full 32-bit pattern, so negative HRESULTs appear as
            // eight hex digits.
            default:
                return new ValueProperty(this, "", new RawTextValue(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidCodeFormat(eval.ToString("x"))));
        }
    }

    /// <summary>
    /// Reads a value by its category. Property values run their getter and return the resulting
    /// PropertyBase, not a raw primitive. Field values are read from their debuggee object, and
    /// type names come back as a NamedPropertyValue.
    /// </summary>
    internal object GetValue(PropertyBase aValue) {
        Microsoft.VisualStudio.Debugger.Interop.IDebugField valueType = aValue.GetMyType();
        Microsoft.VisualStudio.Debugger.Interop.IDebugField valueField = aValue.GetField();

        // A value with no type cannot be read; null is returned before any debuggee access.
        if(valueType == null)
            return null;
        switch (aValue.Type) {
          // The getter runs with EvalReturnValue only and no arguments, on the value's owner with
          // the value's own generic pairs.
          case ValueKind.Property:
            Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField getter;
            (valueField as Microsoft.VisualStudio.Debugger.Interop.IDebugPropertyField).GetPropertyGetter(out getter);
            return InvokeMethod(aValue.GetOwner(), aValue.GetMyGenInfo(), EvalReturnValue, getter, new PropertyBase[0]);

          case ValueKind.None:
          case ValueKind.Field:
          {
            Microsoft.VisualStudio.Debugger.Interop.IDebugObject aObj = GetObject(aValue);
            // When no object can be bound, the type name stands in for the value.
            if (aObj == null) {
              BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
              ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)valueType).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out info);
              return new NamedPropertyValue(info.bstrName, aValue);
            }
            return GetValue(aValue, aObj, valueType);
          }

          // A value that is a type shows as its type name.
          case ValueKind.Type:
          {
            BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
            ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)valueType).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out info);
            return new NamedPropertyValue(info.bstrName, aValue);
          }

          default:
            return new ValueProperty(this, "", new UnknownValue());
        }
    }

    ///<summary>Fetch instance-defined or regular base type for the class.</summary>
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugField GetBaseClass(Microsoft.VisualStudio.Debugger.Interop.IDebugField aType, Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs) {
        // Returns only the first base reported by EnumBaseClasses, substituted twice: first with
        // the caller's pairs, to resolve parameters of the derived type that flow into the base,
        // then with the base type's own pairs from GetGenericArguments. Null when there is no base
        // or the enumerator yields nothing.
        var cntr = aType as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField;
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields iBase;
        cntr.EnumBaseClasses(out iBase);
        if (iBase == null)
            return null;
        var convert = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[1];
        uint cCnt = 1;
        iBase.Next(1, convert, ref cCnt);
        if (cCnt != 1)
            return null;
        // Some or all field could be generic instances
        convert[0] = SubstituteGenericType(aGenericArgs, convert[0]);
        aGenericArgs = GetGenericArguments(convert[0]);
        return SubstituteGenericType(aGenericArgs, convert[0]);
    }

    ///<summary>Gather all interfaces implemented by the class.</summary>
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugField[] GetInterfaces(Microsoft.VisualStudio.Debugger.Interop.IDebugField aType, Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs) {
        // Returns every implemented interface, each substituted with the caller's pairs. Null when
        // the enumerator is missing or returns fewer entries than it counted.
        var cntr = aType as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField;
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields iBase;
        cntr.EnumInterfacesImplemented(out iBase);
        if (iBase == null)
            return null;
        uint cCnt;
        iBase.GetCount(out cCnt);

        // Some or all fields may be generic instances
        var aIfcs = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[(int)cCnt];
        // Next updates cCnt by ref; a short read is reported as null instead of a partly filled
        // array.
        iBase.Next(cCnt, aIfcs, ref cCnt);
        if (cCnt != aIfcs.Length)
            return null;
        for(int index=0; index<aIfcs.Length; index++)
            aIfcs[index] = SubstituteGenericType(aGenericArgs, aIfcs[index]);
        return aIfcs;
    }

    ///<summary>Read the raw value of a debugger object.</summary>
    internal object GetValue(Microsoft.VisualStudio.Debugger.Interop.IDebugProperty2 aProperty, Microsoft.VisualStudio.Debugger.Interop.IDebugObject aObject, Microsoft.VisualStudio.Debugger.Interop.IDebugField aType) {
        // Reads a debuggee object as a .NET primitive. Without a declared type the runtime type is
        // resolved from the object, and if that fails too the result is null.
        if (aType == null) {
            Binder.ResolveRuntimeType(aObject, out aType);
            if (aType == null)
                return null;
        }          

        // kind holds the type's byte size, which MapToSystemType uses to pick the width of the
        // size-dependent type names.
        uint kind;
        aType.GetSize(out kind);

        BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO aInfo;
        ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aType).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out aInfo);
        // A null classType means the type is not a primitive this code decodes, and the value is
        // then presented through ToString.
        var classType = MapToSystemType(kind, aInfo);

        // If value is NIL, no evaluation takes place
        int isNull;
        // A null reference is reported as null before any bytes are read.
        aObject.IsNullReference(out isNull);
        if (isNull != 0)
            return null;

        // A type that reports size 0 falls back to the object's own size. Both sizes zero leaves
        // an empty buffer and skips GetValue.
        if (kind == 0)
            aObject.GetSize(out kind);
        var aBuf = new byte[kind];
        for (var index=0; index<kind; index++)
            aBuf[index] = 0;
        if (kind != 0)
            aObject.GetValue(aBuf, kind);
        // Non-primitive values call ToString in the debuggee and are shown in braces; if that
        // yields nothing, the type name is shown. aProperty is cast to PropertyBase, so any other
        // property type yields the name.
        if (classType == null) {
            var itmText = CallToString(aProperty as PropertyBase);
            if(itmText!=null)
              return new BracedValue(itmText.ToString());
            return new NamedPropertyValue(aInfo.bstrName, aProperty);

        } else if (classType == typeof(sbyte))
            return (sbyte)aBuf[0];
        else if (classType == typeof(short))
            return System.BitConverter.ToInt16(aBuf, 0);
        else if (classType == typeof(int))
            return System.BitConverter.ToInt32(aBuf, 0);
        else if (classType == typeof(long))
            return System.BitConverter.ToInt64(aBuf, 0);
        else if (classType == typeof(byte))
            return (byte)aBuf[0];
        else if (classType == typeof(ushort))
            return System.BitConverter.ToUInt16(aBuf, 0);
        else if (classType == typeof(char))
            return System.BitConverter.ToChar(aBuf, 0);
        else if (classType == typeof(uint))
            return System.BitConverter.ToUInt32(aBuf, 0);
        else if (classType == typeof(ulong))
            return System.BitConverter.ToUInt64(aBuf, 0);
        else if (classType == typeof(float))
            return System.BitConverter.ToSingle(aBuf, 0);
        else if (classType == typeof(double))
            return System.BitConverter.ToDouble(aBuf, 0);
        else if (classType == typeof(bool))
            return System.BitConverter.ToBoolean(aBuf, 0);
        else if (classType == typeof(string)) {
            // Strings are decoded as UTF-16 little-endian (Encoding.Unicode). One trailing
            // two-byte zero terminator is dropped first. Example: "Hi" arrives as 48 00 69 00 00
            // 00 with size 6, is cut to 4 bytes, and decodes to "Hi".
            if (aBuf.Length == 0)
                return null;
            // Only the last two bytes are checked, so at most one terminator is removed.
            if (aBuf.Length >= 2 && aBuf[kind-2] == 0 && aBuf[kind-1] == 0)
                kind-=2;
            return System.Text.Encoding.Unicode.GetString(aBuf, 0, (int)kind);
        } else 
            return new UnknownValue();
    }

    ///<summary>Convert any value to its external presentation.</summary>
    internal object CallToString(PropertyBase aValue) {
        // Runs a parameterless ToString on the value in the debuggee and returns its text. The
        // value's own class is searched first, then System.Object. Null comes back when no
        // suitable method, function object or result exists.
        if(aValue==null) 
            return null;
        Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aClass = aValue.GetMyType() as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField; 
        // FindMethods matches by name case-insensitively and returns every overload.
        Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField[] aCand = FindMethods(aClass, "ToString");
        if (aCand == null || aCand.Length == 0) {
            SymbolProvider.GetClassTypeByName("System.Object", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out aClass);
            aCand = FindMethods(aClass, "ToString");
        }
        if (aCand == null || aCand.Length == 0 )
            return null;

        Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField method=null;
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields paramFields;
        uint paramCount;
        // Only an overload with zero parameters is accepted; an enumerator that cannot be obtained
        // makes that candidate ineligible.
        for (int index=0; index<aCand.Length; index++) {
            aCand[index].EnumArguments(out paramFields);
            if (paramFields != null) {
                paramFields.GetCount(out paramCount);
                if (paramCount == 0) {
                    method = aCand[index];
                    break;
                }
            }
        }
        if (method == null)
            return null;

        // This is a method invocation, trigger normal evaluation
        Microsoft.VisualStudio.Debugger.Interop.IDebugObject aObj;
        // The method is bound to the value's debuggee object; the same object is passed again as
        // the first argument below, matching the instance-first layout InvokeMethod uses.
        Binder.Bind(GetObject(aValue), method, out aObj);
        var regExpr = aObj as Microsoft.VisualStudio.Debugger.Interop.IDebugFunctionObject2;
        if (regExpr == null )
            return null;

        Microsoft.VisualStudio.Debugger.Interop.IDebugObject resultObj = null;
        // A single-slot array holding only the instance, since ToString takes no arguments.
        Microsoft.VisualStudio.Debugger.Interop.IDebugObject[] callArgs = new Microsoft.VisualStudio.Debugger.Interop.IDebugObject[1];
        callArgs[0] = GetObject(aValue);
        var y = regExpr.Evaluate(callArgs, (System.IntPtr)1, EvalReturnValue | EvalNoSideEffects, ToStringTimeout, out resultObj);
        // Any nonzero status, including a timeout, yields the could-not-evaluate message instead
        // of null, so the display still shows something.
        if (y != 0)
            return new RawTextValue(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEECouldNotEvaluate);
        if (resultObj == null)
            return null;

        // The returned object is read with no property and no type, so GetValue resolves its
        // runtime type, normally String.
        return GetValue(null, resultObj, null);
    }

    ///<summary>Discover whether two elements are equal.</summary>
    internal PropertyBase CallEquals(PropertyBase aFirst, PropertyBase aSecond) {
        // Runs a one-parameter Equals in the debuggee through InvokeMethod, so the argument is
        // converted the same way as in a user-written call. The value's class is searched first,
        // then System.Object.
        Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aClass = aFirst.GetMyType() as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField; 
        Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField[] aCand = FindMethods(aClass, "Equals");
        if (aCand == null || aCand.Length == 0) {
            SymbolProvider.GetClassTypeByName("System.Object", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out aClass);
            aCand = FindMethods(aClass, "Equals");
        }
        if (aCand == null || aCand.Length == 0 )
            return null;

        Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField method=null;
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields paramFields;
        uint paramCount;
        // The first overload with exactly one parameter wins, whatever that parameter's type.
        for (int index=0; index<aCand.Length; index++) {
            aCand[index].EnumArguments(out paramFields);
            if (paramFields != null) {
                paramFields.GetCount(out paramCount);
                if (paramCount == 1) {
                    method = aCand[index];
                    break;
                }
            }
        }
        // Null when no one-parameter overload exists; the caller receives null instead of a
        // boolean.
        if (method == null)
            return null;

        // This is a method invocation, trigger normal evaluation
        return InvokeMethod(aFirst, aFirst.GetMyGenInfo(), EvalReturnValue | EvalNoSideEffects, method, new PropertyBase[] { aSecond });
    }

    ///<summary>Tests if the type has a specified method and return this method(s).</summary>
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField[] FindMethods(Microsoft.VisualStudio.Debugger.Interop.IDebugField aType, string aName) {
        // Returns all methods named aName on a container type, case-insensitively. Non-containers,
        // missing enumerators, zero counts and short reads all give the shared empty array.
        var cntr = aType as Microsoft.VisualStudio.Debugger.Interop.IDebugContainerField;
        if (cntr == null)
            return noMethods;
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields funcFlds;
        // KindMethodFilter narrows the enumeration to method kinds; ModAll keeps every access
        // level and static-ness.
        cntr.EnumFields(KindMethodFilter, ModAll, aName, Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out funcFlds);
        if(funcFlds==null)
            return noMethods;
        uint cCnt;
        funcFlds.GetCount(out cCnt);
        if (cCnt == 0)
          return noMethods;
        var funcs = new Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField[cCnt];
        funcFlds.Next(cCnt, funcs, ref cCnt);
        // A partial read is discarded entirely, so callers see all overloads or none.
        if (cCnt != funcs.Length)
          return noMethods;
        return funcs;
    }

    /// <summary>Create a "tag" for enumeration value.</summary>
    internal object GetEnumValue(PropertyBase aValue) {
      // Builds the display tag of an enum value: "Type.Member" when the value names a member, or
      // "Type(number)" otherwise. The enum type comes from the value's field, else from its type.
      Microsoft.VisualStudio.Debugger.Interop.IDebugObject aObj = GetObject(aValue);

      // Get enum value
      Microsoft.VisualStudio.Debugger.Interop.IDebugEnumField aEnmType = 
        aValue.GetField() as Microsoft.VisualStudio.Debugger.Interop.IDebugEnumField;
      if (aEnmType == null) 
        aEnmType = aValue.GetMyType() as Microsoft.VisualStudio.Debugger.Interop.IDebugEnumField;

      // Reconstruct enum iValue
      ulong iVal = 0;
      string itmTxt = null;
      uint size;
      Microsoft.VisualStudio.Debugger.Interop.IDebugField obFld;
      byte[] iEV;
      // Literals carry their number directly and need neither the enum type nor a debuggee object
      // at this step.
      if (aValue is ValueProperty) {
        var iExp = (ValueProperty)aValue; 
        iVal = System.Convert.ToUInt64(iExp.RawValue);
      } else {
        if (aEnmType == null || aObj == null)
          return null;

        Binder.ResolveRuntimeType(aObj, out obFld);
        aObj.GetSize(out size);
        if (size > 8) { // big numbers
          itmTxt = GetTypeName(obFld);
          iVal = System.UInt64.Parse(itmTxt);
        } else {
          // Values up to 8 bytes are copied into a zeroed 8-byte buffer and read as UInt64.
          // Example: a 4-byte enum holding 3 gives 03 00 00 00 00 00 00 00, which is 3.
          iEV = new byte[8];
          aObj.GetValue(iEV, size);
          iVal = System.BitConverter.ToUInt64(iEV, 0);
        }
      }

      // Convert value to tag
      aEnmType.GetStringFromValue(iVal, out itmTxt);

      // Check enumeration type
      BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO handPtr=new BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO();
      // GetStringFromValue has already mapped the number to a member name. The type name is read
      // next, and a missing type or name becomes an empty string.
      var itmType = aValue.GetMyType();
      if(itmType!=null)
        ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)itmType).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out handPtr);
      else
        handPtr.bstrName=null;
      // Example with type TColor: value 1 named Green gives "TColor.Green"; value 7 with no member
      // gives "TColor(7)".
      if(handPtr.bstrName==null)
        handPtr.bstrName="";

      // Use type name or type name concatenated with identifier.
      if (itmTxt == null || itmTxt.Length == 0)
        itmTxt = handPtr.bstrName + "(" + iVal + ")";
      else
        itmTxt = handPtr.bstrName + "." + itmTxt;

      // The tag keeps the numeric value alongside the text.
      return new AddressedItem(itmTxt, iVal);
    }

    ///<summary>Get property definitions.</summary>
    internal Microsoft.VisualStudio.Debugger.Interop.IEnumDebugPropertyInfo2 EnumArrayElements(FieldPropertyBase aArray, Microsoft.VisualStudio.Debugger.Interop.enum_DEBUGPROP_INFO_FLAGS iRequestedInfo) {
        // Hands the array's bounds to an enumerator that yields element properties on demand; the
        // requested info flags are passed through.
        ArrayBounds bounds = GetArrayBounds(aArray);
        return new ArrayElementEnumerator(this, bounds, iRequestedInfo);
    }

    ///<summary>Get string representation of array parameters.</summary>
    internal object GetArrayDescription(Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs, FieldPropertyBase aArray) {
        // Describes an array as Pascal-style text. Example: rank 2 with dimensions [3, 4] and zero
        // bases gives "array [0..2,0..3] of Integer". Null when either the debuggee object or the
        // array type is missing.
        Microsoft.VisualStudio.Debugger.Interop.IDebugArrayObject arrayObject = GetObject(aArray) as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayObject;
        Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField arrayField = aArray.GetMyType() as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField;
        if (arrayField == null || arrayObject == null)
            return null;

        string itmText = "";
        Microsoft.VisualStudio.Debugger.Interop.IDebugField elementType;
        arrayField.GetElementType(out elementType);
        if (elementType == null)
            return null;
        elementType = SubstituteGenericType(aGenericArgs, elementType);
        itmText = GetTypeName(elementType);
        uint aRank;
        arrayObject.GetRank(out aRank);
        // Rank 0 gives a description without bounds, "array of T".
        if(aRank == 0)
          return new TextItem("array of " + itmText);
        var aDims = new uint[aRank];
        arrayObject.GetDimensions(aRank, aDims);
        uint[] aBase;
        var base3 = arrayObject as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayObject2;
        aBase = new uint[aRank];
        int cnt;
        if (base3 != null) {
            // Lower bounds default to 0 when the object cannot report them. HasBaseIndices gives a
            // flag; GetBaseIndices takes the rank, one bound a dimension.
            base3.HasBaseIndices(out cnt);
            base3.GetBaseIndices(cnt != 0 ? aRank : 0, aBase);
        }
        // A one-dimensional array of length 0 uses a dedicated message followed by the element
        // type name.
        if (aRank == 1 && aDims[0] == 0)
            return new TextItem(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEEmptyArray + itmText);

        // Each dimension prints lowBound..lowBound+length-1, joined by commas.
        string aInfo = "array [";
        for (int i = 0; i < aRank; i++) {
            if (i != 0)
                aInfo += ",";
            // The arithmetic is unsigned: a dimension of length 0 with base 0 at rank above 1
            // wraps the upper bound to 4294967295.
            aInfo += aBase[i] + ".." + (aBase[i] + aDims[i] - 1);
        }
        return new TextItem(aInfo + "] of " + itmText);
    }

    ///<summary>Convert to array element description.</summary>
    internal ArrayBounds GetArrayBounds(FieldPropertyBase aArray) {
        // Collects rank, lengths, lower bounds, element type and the array object into an
        // ArrayBounds for element access. Null when the property, array object or array type is
        // missing, or the rank is 0.
        if(aArray==null)
          return null;
        Microsoft.VisualStudio.Debugger.Interop.IDebugArrayObject arrayObject = GetObject(aArray) as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayObject;
        Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField arrayField = aArray.GetMyType() as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField;
        if (arrayField == null || arrayObject == null)
            return null;

        uint aRank;
        arrayObject.GetRank(out aRank);
        if(aRank == 0)
          return null;
        var dims = new uint[aRank];
        arrayObject.GetDimensions(aRank, dims);
        uint[] bgns;
        var base3 = arrayObject as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayObject2;
        bgns = new uint[aRank];
        int cnt;
        if (base3 != null) {
            base3.HasBaseIndices(out cnt);
            base3.GetBaseIndices(cnt != 0 ? aRank : 0, bgns);
        }

        Microsoft.VisualStudio.Debugger.Interop.IDebugField elementType;
        arrayField.GetElementType(out elementType);

        // Unlike GetArrayDescription, the element type here is the declared one, without generic
        // substitution.
        var apr = new ArrayBounds();
        apr.lengths = dims;
        apr.arrayField = elementType;
        apr.lowerBounds = bgns;
        apr.arrayObject = arrayObject;
        apr.parentValue = aArray;
        apr.dimensionCount = aRank;
        return apr;
    }

    private PropertyBase EvaluateBinary(PropertyBase aLeft, PropertyBase aRight, BinaryOperator aOperator) {
        // Both operands are first read as .NET values. Debuggee fields are read through GetValue
        // and literals give their raw value.
        object oThis = GetOperandValue(aLeft, null);
        object oThat = GetOperandValue(aRight, null);

        // A RawTextValue holds message text, such as an aborted evaluation, and is returned as it
        // is so the message reaches the display.
        if (oThis is RawTextValue)
            return aLeft;
        if (oThat is RawTextValue)
            return aRight;

        // "+" joins Strings and Chars (two Chars too, as the compiler does).
        if (aOperator == BinaryOperator.Add && (oThis is string || oThis is char) && (oThat is string || oThat is char))
            return new ValueProperty(this, "Value", string.Concat(oThis, oThat));
        // = and <> take a Char beside a String as a String, as the compiler does: title = 'C'.
        if ((aOperator == BinaryOperator.Equal || aOperator == BinaryOperator.NotEqual) && (oThis is string && oThat is char || oThis is char && oThat is string))
            return new ValueProperty(this, "Value", string.Equals(oThis.ToString(), oThat.ToString()) == (aOperator == BinaryOperator.Equal));

        // FromObject gives null for operands it cannot treat as numbers; the branches below use
        // that null to pick object, string or error handling.
        NumericValue valueThis = NumericConverter.FromObject(oThis);
        NumericValue valueThat = NumericConverter.FromObject(oThat);
        Microsoft.VisualStudio.Debugger.Interop.IDebugObject objThis, objThat;
        int isEqual;
        bool flag;

        // object cast
        if (valueThat == null && aRight.GetField() is Microsoft.VisualStudio.Debugger.Interop.IDebugClassField) {
          // When the right side names a class type and is not numeric, is, is not and as test the
          // left value with CastTo.
          switch(aOperator) {
          case BinaryOperator.Is:
            aLeft = CastTo(aLeft, aRight.GetField() as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField);
            return new ValueProperty(this, "", aLeft!=null && !aLeft.IsNull);
          case BinaryOperator.IsNot:
            aLeft = CastTo(aLeft, aRight.GetField() as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField);
            return new ValueProperty(this, "", aLeft==null || aLeft.IsNull);
          // as lets nil through unchanged and throws on an incompatible value, whereas is and is
          // not only report true or false.
          case BinaryOperator.As:
            if(aLeft.IsNull)
              return aLeft;
            aLeft = CastTo(aLeft, aRight.GetField() as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField);
            if(aLeft==null || aLeft.IsNull)
              throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidCast);
            return aLeft;
          }
        }
        // With no numeric operand, only = and <> are allowed; every other operator falls through
        // to the invalid-operation error.
        if (valueThis == null && valueThat == null) {
          if(aOperator == BinaryOperator.Equal || aOperator == BinaryOperator.NotEqual) {
            // Strings are compared by their text.
            if (oThis is string || oThat is string)
              return new ValueProperty(this, "Value", string.Equals(oThis, oThat) == (aOperator == BinaryOperator.Equal));
            // Two value types are compared with their own Equals in the debuggee; <> negates that
            // result with EvaluateUnary Not.
            if (aLeft.IsValueType && aRight.IsValueType) {
              if(aOperator == BinaryOperator.Equal)
                return CallEquals(aLeft, aRight);
              return EvaluateUnary(UnaryOperator.Not, CallEquals(aLeft, aRight));
            }
                
            // Compare for equality two objects of unknown type
            objThis = GetObject(aLeft);
            // Other objects are compared by the debuggee's IsEqual on the two bound objects.
            objThat = GetObject(aRight);
            // A literal has no object in the program: nil equals only a null reference.
            if (objThis == null || objThat == null)
              isEqual = aLeft.IsNull && aRight.IsNull ? 1 : 0;
            else
              objThis.IsEqual(objThat, out isEqual);
            // The IsEqual flag, or the nil test, is turned into a Boolean value for = or <>.
            if(aOperator == BinaryOperator.Equal)
              return new ValueProperty(this, "Value", isEqual!=0);
            return new ValueProperty(this, "Value", isEqual==0);
          }
        }
        // A numeric value paired with a non-numeric one is an error. Example: 1 + nil.
        if (valueThis == null || valueThat == null)
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidOperation);

        // Convert to supertype if there is a choice
        int superType = NumericValue.GetSuperType(valueThis.Kind, valueThat.Kind);
        if (superType != valueThis.Kind) {
            var converted = new NumericValue();
            converted.Kind = superType;
            converted.Assign(valueThis);
            valueThis = converted;
        }

        // Arithmetic writes the result back into valueThis. Comparisons replace its kind with
        // TypeBoolean and store the flag, so every branch ends with one NumericValue to convert.
        switch (aOperator) {
            case BinaryOperator.Add:
                valueThis.Add(valueThat, valueThis);
                break;
            case BinaryOperator.Subtract:
                valueThis.Subtract(valueThat, valueThis);
                break;
            case BinaryOperator.Multiply:
                valueThis.Multiply(valueThat, valueThis);
                break;
            case BinaryOperator.RealDivide:
                valueThis.RealDivide(valueThat, valueThis);
                break;
            case BinaryOperator.Divide:
                valueThis.Divide(valueThat, valueThis);
                break;
            case BinaryOperator.Mod:
                valueThis.Mod(valueThat, valueThis);
                break;
            case BinaryOperator.Shl:
                valueThis.ShiftLeft(valueThat, valueThis);
                break;
            case BinaryOperator.Shr:
                valueThis.ShiftRight(valueThat, valueThis);
                break;
            case BinaryOperator.And:
                valueThis.And(valueThat, valueThis);
                break;
            case BinaryOperator.Or:
                valueThis.Or(valueThat, valueThis);
                break;
            case BinaryOperator.Xor:
                valueThis.Xor(valueThat, valueThis);
                break;
            // Comparison results reuse valueThis: the kind changes to TypeBoolean, so ToObject
            // below returns a bool.
            case BinaryOperator.Greater:
                flag = valueThis.IsGreater(valueThat);
                valueThis.Kind = TypeBoolean;
                valueThis.BooleanValue = flag;
                break;
            case BinaryOperator.GreaterOrEqual:
                flag = valueThis.IsGreaterOrEqual(valueThat);
                valueThis.Kind = TypeBoolean;
                valueThis.BooleanValue = flag;
                break;
            case BinaryOperator.Less:
                flag = valueThis.IsLess(valueThat);
                valueThis.Kind = TypeBoolean;
                valueThis.BooleanValue = flag;
                break;
            case BinaryOperator.LessOrEqual:
                flag = valueThis.IsLessOrEqual(valueThat);
                valueThis.Kind = TypeBoolean;
                valueThis.BooleanValue = flag;
                break;
            case BinaryOperator.Equal:
                flag = valueThis.IsEqual(valueThat);
                valueThis.Kind = TypeBoolean;
                valueThis.BooleanValue = flag;
                break;
            case BinaryOperator.NotEqual:
                flag = valueThis.IsNotEqual(valueThat);
                valueThis.Kind = TypeBoolean;
                valueThis.BooleanValue = flag;
                break;
            default:
                throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidOperation);
        }
        // The result is named with the generic value text, not with the operand text.
        return new ValueProperty(this, BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEValue, NumericConverter.ToObject(valueThis));
    }

    internal object GetOperandValue(PropertyBase aValue, Microsoft.VisualStudio.Debugger.Interop.IDebugProperty2[] aArgs) {
        // Arguments are not supported: with any argument an UnknownValue is returned. Literals
        // give their raw value and fields go through GetValue; any other property type also gives
        // UnknownValue.
        if (aArgs==null || aArgs.Length == 0) {
            if(aValue is ValueProperty)
              return (aValue as ValueProperty).RawValue;
            if(aValue is FieldPropertyBase)
              return GetValue(aValue);
        }
        // An UnknownValue makes NumericConverter.FromObject fail, so the operator reports an
        // invalid operation.
        return new UnknownValue();
    }

    ///<summary>Unary arithmetic operation.</summary>
    private PropertyBase EvaluateUnary(UnaryOperator aOperator, PropertyBase aOperand) {
        // Works only on numeric operands; not and negate change the NumericValue in place.
        NumericValue obj = NumericConverter.FromObject(GetOperandValue(aOperand, null));
        if (obj == null)
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidOperation);
        // Any exception inside, including invalid-operation errors thrown here, is rethrown as the
        // same invalid-operation error.
        try {
            switch (aOperator) {
                case UnaryOperator.Negate:
                    obj.Negate(obj);
                    break;
                case UnaryOperator.Not:
                    obj.Not(obj);
                    break;
                // Unary plus makes no change but still returns a new ValueProperty, so a field
                // operand becomes a plain value.
                case UnaryOperator.Plus:
                    break;
                default:
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidOperation);
            }
            return new ValueProperty(this, BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEValue, NumericConverter.ToObject(obj));
        } catch {
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidOperation);
        }
    }

    ///<summary>Compare class instances for their compatibility.</summary>
    private PropertyBase CastTo(PropertyBase aValue, Microsoft.VisualStudio.Debugger.Interop.IDebugClassField iRType) {
        // Two paths. When neither side is an array or interface, a primitive conversion is tried
        // through System.Convert. Otherwise, or when the target code has no conversion case, the
        // class hierarchy is checked and the value is retyped.
        bool s,v;
        int iState = ClassifyType(aValue.GetMyType(), out s, out v);
        if(s|v)
          iState = 0;
        int iThat = ClassifyType(iRType, out s, out v);
        if (s|v)
          iThat = 0;

        // Example: Char(65) gives 'A'. Integer(65.7) gives 66, since Convert rounds. Byte(300)
        // overflows, and the catch returns the invalid-conversion message as a value.
        if(iState != 0 && iThat != 0) {  // try conversion 
            try {
                var obj = GetOperandValue(aValue, null);
                // Target codes outside this switch (String, Object, Enum, unknown) set iThat to 0
                // and fall through to the class check.
                switch (iThat) {
                    case TypeChar:
                        obj = System.Convert.ToChar(obj);
                        break;
                    case TypeSingle:
                        obj = System.Convert.ToSingle(obj);
                        break;
                    case TypeDouble:
                        obj = System.Convert.ToDouble(obj);
                        break;
                    case TypeByte:
                        obj = System.Convert.ToByte(obj);
                        break;
                    case TypeSByte:
                        obj = System.Convert.ToSByte(obj);
                        break;
                    case TypeInt16:
                        obj = System.Convert.ToInt16(obj);
                        break;
                    case TypeUInt16:
                        obj = System.Convert.ToUInt16(obj);
                        break;
                    case TypeInt32:
                        obj = System.Convert.ToInt32(obj);
                        break;
                    case TypeUInt32:
                        obj = System.Convert.ToUInt32(obj);
                        break;
                    case TypeInt64:
                        obj = System.Convert.ToInt64(obj);
                        break;
                    case TypeUInt64:
                        obj = System.Convert.ToUInt64(obj);
                        break;
                    case TypeBoolean:
                        obj = System.Convert.ToBoolean(obj);
                        break;
                    default:
                        iThat = 0;
                        break;
                }
                if (iThat != 0)
                    return new ValueProperty(this, "", obj);
            } catch  {
                // Conversion failures become a value carrying an error message, not an exception,
                // so is and is not see a non-null result.
                return new ValueProperty(this, BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEException, new RawTextValue(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidConversion));
            }
        }

        // A class is checked on the instance's own class (a TPoint3D held as a TPoint is a
        // TPoint3D); a value with no object in the program keeps its declared type. The declared
        // type still holds: an interface it is, or extends, is never met from a class.
        Microsoft.VisualStudio.Debugger.Interop.IDebugField instanceType = null;
        // The runtime type is resolved only when the value has a debuggee object.
        if (GetObject(aValue) != null)
            Binder.ResolveRuntimeType(GetObject(aValue), out instanceType);
        if (!InheritsFrom(GetClassField(instanceType ?? aValue.GetMyType()), iRType, null) && !InheritsFrom(GetClassField(aValue.GetMyType()), iRType, null))
            return null;
        // The clone keeps the original unchanged; only the copy reports iRType as its type.
        aValue = aValue.Clone();
        aValue.OverrideType = iRType;
        return aValue;
    }

    /// <summary>
    /// Returns the class field for any type: class fields as they are, primitive codes through
    /// their System class name, enums through System.Enum, anything else by its own name. Null when
    /// the type is null or the name lookup finds nothing.
    /// </summary>
    internal Microsoft.VisualStudio.Debugger.Interop.IDebugClassField GetClassField(Microsoft.VisualStudio.Debugger.Interop.IDebugField iThat) {
        var aClass = iThat as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField;
        if (aClass != null)
            return aClass;

        // ClassifyType's array and interface outputs are not used here.
        bool s, v;
        string cName = null;
        switch (ClassifyType(iThat, out s, out v)) {
            case TypeBoolean:
                cName = "System.Boolean";
                break;
            case TypeByte:
                cName = "System.Byte";
                break;
            case TypeChar:
                cName = "System.Char";
                break;
            case TypeDouble:
                cName = "System.Double";
                break;
            case TypeInt16:
                cName = "System.Int16";
                break;
            case TypeInt32:
                cName = "System.Int32";
                break;
            case TypeInt64:
                cName = "System.Int64";
                break;
            case TypeSByte:
                cName = "System.SByte";
                break;
            case TypeSingle:
                cName = "System.Single";
                break;
            case TypeString:
                cName = "System.String";
                break;
            case TypeUInt16:
                cName = "System.UInt16";
                break;
            case TypeUInt32:
                cName = "System.UInt32";
                break;
            case TypeUInt64:
                cName = "System.UInt64";
                break;
            default:
                // A null type leaves cName null, so no lookup is made and null is returned.
                if (iThat!=null) {
                    BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO aInfo;
                    ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)iThat).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out aInfo);
                    uint regMsiKind;
                    iThat.GetKind(out regMsiKind);
                    // Any enum type maps to System.Enum, so members and base walks on an enum go
                    // through that class.
                    if ((regMsiKind & KindEnum) != 0)
                        cName = "System.Enum";
                    else
                        cName = aInfo.bstrName;
                }
                break;
        }
        // The lookup is case-insensitive; a failed lookup leaves aClass null.
        if (cName != null)
            SymbolProvider.GetClassTypeByName(cName, Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out aClass);
        return aClass;
    }

    private bool IsInterface(Microsoft.VisualStudio.Debugger.Interop.IDebugClassField iThat) {
        // Tests the interface bit of the field's kind; null counts as not an interface.
        if (iThat == null)
            return false;
        uint iCaps;
        iThat.GetKind(out iCaps);
        return 0 != (iCaps & KindInterface);
    }

    private bool InheritsFrom(Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aType, Microsoft.VisualStudio.Debugger.Interop.IDebugClassField iThat, Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aArgs) {
        // Checks whether aType is iThat or derives from it, by Equal identity. Classes walk the
        // base chain; an interface searches its own base interfaces recursively and stops there,
        // without a base-class walk.
        if (aType == null || iThat == null)
            return false;

        // The loop ends when GetBaseClass gives null or a base that is not a class field.
        while (aType != null) {

            // Check whether it is any type
            if (aType.Equal(iThat) == 0)
                return true;

            // Check whether type is an interface
            if (IsInterface(aType)) {
                // An interface with no enumerator or no base interfaces cannot reach iThat.
                Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields baseIfc;
                aType.EnumInterfacesImplemented(out baseIfc);
                if (baseIfc == null)
                    return false;

                uint cCnt;
                baseIfc.GetCount(out cCnt);
                if(cCnt==0)
                    return false;
                Microsoft.VisualStudio.Debugger.Interop.IDebugField[] keep = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[1];
                // Base interfaces are read one at a time; a short read stops the search with
                // false.
                for(uint index=0; index<cCnt; index++) {
                    uint cp = 1;
                    baseIfc.Next(1, keep, ref cp);
                    if (cp == 0)
                        return false;
                    if (InheritsFrom(GetClassField(keep[0]), iThat, aArgs))
                        return true;
                }
                return false;
            }

            // Some or all interfaces could be generic instances
            aType = GetBaseClass(aType, aArgs) as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField;
            // The next round uses the base's own pairs, so generic bases further up resolve
            // against the right arguments.
            aArgs = GetGenericArguments(aType);
        }
        return false;
    }

    private Microsoft.VisualStudio.Debugger.Interop.IDebugField GetThisType() {
        // The class of the executing method's instance, or null when the method has none;
        // ParseIdentifier then falls back to the declaring type.
        var regMsiKind = GetCurrentMethod() as Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField;
        Microsoft.VisualStudio.Debugger.Interop.IDebugClassField value;
        regMsiKind.GetThis(out value);
        return value;
    }

    private Microsoft.VisualStudio.Debugger.Interop.IDebugField GetDeclaringType() {
        // The container of the executing method, which identifiers fall back to when there is no
        // instance.
        var regMsiKind = GetCurrentMethod() as Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField;
        Microsoft.VisualStudio.Debugger.Interop.IDebugContainerField value;
        regMsiKind.GetContainer(out value);
        return value;
    }

    private Microsoft.VisualStudio.Debugger.Interop.IDebugContainerField GetCurrentMethod() {
        // The container at the current address; callers cast it to a method field.
        Microsoft.VisualStudio.Debugger.Interop.IDebugContainerField value;
        SymbolProvider.GetContainerField(Address, out value);
        return value;
    }

    private Microsoft.VisualStudio.Debugger.Interop.IDebugField[] FindFields(Microsoft.VisualStudio.Debugger.Interop.IDebugContainerField aContainer, string aName) {
        // Looks up every field of any kind named aName, case-insensitively. The kind mask is
        // uint.MaxValue and the modifier mask ModAll. Null when the container is missing, nothing
        // matches, or the read is short.
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields funcFlds=null;
        if (aContainer == null)
            return null;
        // Fields, methods, properties and nested types can all come back from one call, and
        // ResolveMember sorts out which category applies.
        aContainer.EnumFields(uint.MaxValue, ModAll, aName, Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out funcFlds);
        if (funcFlds != null) {
            uint cCnt;
            funcFlds.GetCount(out cCnt);
            if (cCnt != 0) {
                var varFlds = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[cCnt];
                cCnt = 0;
                funcFlds.Next((uint)varFlds.Length, varFlds, ref cCnt);
                if (cCnt == varFlds.Length) {
                    return varFlds;
                }
            }
        }
        return null;
    }

    ///<summary>Discover variable in the chain and get resulting type.</summary>
    ///<remarks>Arguments array is replaced with expanded resulting set.</remarks>
    private Microsoft.VisualStudio.Debugger.Interop.IDebugField[] FindMembers(ref Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs, Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aContainer, string aName) {
        // Searches aContainer and then its base classes for members named aName. The first level
        // that has any wins. On return aGenericArgs holds the pairs of the type where the search
        // ended, and callers hand them to ResolveMember.
        Microsoft.VisualStudio.Debugger.Interop.IDebugField[] array=null;
            
        var aParent = aContainer;
        // A null container reaches FindFields, which returns null.
        if (aParent == null) 
            return FindFields(aContainer, aName);
        // Each round checks the type's own members before moving to its base, so a member in a
        // derived class hides one in its base.
        while (aParent != null) {

            // Instance member
            Microsoft.VisualStudio.Debugger.Interop.IDebugField[] varFlds = FindFields(aParent, aName);
            if (varFlds != null && varFlds.Length > 0)
                return varFlds;

            // Recursive into base type resolution
            if (IsInterface(aParent)) {
                // Interfaces search their implemented interfaces depth-first, each with its own
                // pairs. A hit replaces aGenericArgs with the pairs of the interface where the
                // member was found.
                array = GetInterfaces(aParent, aGenericArgs);
                for(int index=0; index<(array!=null?array.Length:0);index++) {
                    Microsoft.VisualStudio.Debugger.Interop.IDebugField[] bases2 = GetGenericArguments(array[index]);
                    varFlds = FindMembers(ref bases2, array[index] as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField, aName);
                    if (varFlds != null && varFlds.Length > 0) {
                        aGenericArgs = bases2;
                        return varFlds;
                    }
                }
                return null;
            }

            // Classes step to their base; the base's own pairs replace aGenericArgs for the next
            // round.
            aParent = GetBaseClass(aParent, aGenericArgs) as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField;
            aGenericArgs = GetGenericArguments(aParent);
        }
        return null;
    }

    public int EvaluateSync(uint dwEvalFlags, uint dwTimeout, Microsoft.VisualStudio.Debugger.Interop.IDebugSymbolProvider pSymbolProvider, Microsoft.VisualStudio.Debugger.Interop.IDebugAddress pAddress, Microsoft.VisualStudio.Debugger.Interop.IDebugBinder pBinder, string bstrResultType, out Microsoft.VisualStudio.Debugger.Interop.IDebugProperty2 ppResult) {
        // Entry point for one evaluation. Services are replaced on every call, and errors are
        // reported as the result value, not as a failing return code.
        SymbolProvider = pSymbolProvider;
        Address = pAddress;
        Binder = pBinder;
        Binder3 = pBinder as Microsoft.VisualStudio.Debugger.Interop.IDebugBinder3;
        // Reset so that a result's expandability reflects only member lookups made during this
        // evaluation.
        memberResolved = false;
        EvalFlags = (Microsoft.VisualStudio.Debugger.Interop.enum_EVALFLAGS)dwEvalFlags;
        // The visualizer service is requested by a fixed service identifier; without Binder3 the
        // previous provider is kept.
        if (Binder3 != null) {
            object service;
            Binder3.GetEEService(System.Guid.Empty, System.Guid.Empty, new System.Guid("A2F2C782-F929-4FFA-8699-88D4C4C07B17"), out service);
            VisualizerServiceProvider = (Microsoft.VisualStudio.Debugger.Interop.IEEVisualizerServiceProvider)service;
        }
        // Runs after Binder3 is set, since it reads the frame's type arguments from it.
        InitGenericContext();
        // Strict is turned off, and the fixed file name is the one the tokenizer is given for this
        // text.
        tokenizer.Strict = false;
        tokenizer.Source = expressionText;
        tokenizer.FileName = "main";
        tokenizer.Start();
        try {
            PropertyBase result = ParseExpression();
            // The whole text must be consumed; trailing tokens, as in "1 2", raise the
            // end-of-expression error.
            if (tokenizer.Token != TokenKind.EndOfFile)
                throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEEndOfExpressionExpected);
            // The result is named after the full expression text.
            if (result != null)
                result.SetName(expressionText);
            ppResult = result;
            // A result that went through ResolveMember is marked as expandable.
            if (ppResult is ObjectFieldProperty)
                ((ObjectFieldProperty)ppResult).HasChildren = memberResolved;
        } catch (System.Exception ex) {
            // Every exception, including syntax errors and SideEffectException, becomes a value
            // wrapping the exception, and the method still returns 0.
            ppResult = new ValueProperty(this, expressionText, ex);
            return 0;
        }
        return 0;
    }

    private PropertyBase ParseIntrinsic(string aName) {
        // Handles only the built-in ASSIGNED(expr), which is true when the inner expression gives
        // a value that is neither null nor nil. Any other name returns null and ParseIdentifier
        // keeps looking.
        if (aName == null)
            return null;
        // NormalizeIdentifier is applied before the comparison, and an empty result gives null.
        string name = EvaluatorUtils.NormalizeIdentifier(aName);
        if (name == "")
            return null;
        PropertyBase result = null;
        // Called with the tokenizer still on the name, so the first Next moves to the opening
        // parenthesis.
        if (name[0] == 'A' && name == "ASSIGNED") {
            tokenizer.Next();
            if (tokenizer.Token != TokenKind.OpenParen)
                throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEOpeningParenthesisExpected);
            tokenizer.Next();
            result = ParseExpression();
            // The inner expression is fully evaluated; only its null-ness is kept.
            if (result == null || result.IsNull)
                result = new ValueProperty(this, "", false);
            else
                result = new ValueProperty(this, "", true);
            if (tokenizer.Token != TokenKind.CloseParen)
                throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEClosingParenthesisExpected);
            tokenizer.Next();
        }
        return result;
    }

    private static bool IsComparisonToken(TokenKind aToken) {
        // Operators of the lowest precedence level. Not is included only so that "not in" can be
        // detected; a not followed by anything else stops the comparison loop.
        return aToken == TokenKind.Greater || aToken == TokenKind.GreaterOrEqual || aToken == TokenKind.Less
            || aToken == TokenKind.LessOrEqual || aToken == TokenKind.Equal || aToken == TokenKind.NotEqual
            || aToken == TokenKind.In || aToken == TokenKind.Not || aToken == TokenKind.Is;
    }

    private PropertyBase ParseExpression() {
        // Precedence from lowest to highest: comparisons here, additive operators in
        // ParseSimpleExpression, multiplicative ones in ParseTerm, unary operators and operands in
        // ParseFactor. Example: 1 + 2 * 3 = 7 gives 2*3 = 6, then 1 + 6 = 7, then 7 = 7, which is
        // true.
        PropertyBase left = ParseSimpleExpression();
        if (left == null)
            return null;
        // Comparisons are left-associative: a = b = c compares a = b first, then that Boolean with
        // c.
        while (IsComparisonToken(tokenizer.Token)) {
            TokenKind op = tokenizer.Token;
            bool negated = false;
            // The tokenizer position is saved so a not that does not start "not in" can be handed
            // back unread.
            if (op == TokenKind.Not) {
                tokenizer.SaveState();
                tokenizer.Next();
                if (tokenizer.Token == TokenKind.In) {
                    op = tokenizer.Token;
                    negated = true;
                } else {
                    tokenizer.RestoreState();
                    break;
                }
            }
            tokenizer.Next();
            // "is not" sets the negated flag, which turns Is into IsNot below.
            if (op == TokenKind.Is && tokenizer.Token == TokenKind.Not) {
                negated = true;
                tokenizer.Next();
            }
            PropertyBase right = ParseSimpleExpression();
            if (right == null)
                return null;
            BinaryOperator binaryOp;
            switch (op) {
                case TokenKind.Greater:
                    binaryOp = BinaryOperator.Greater;
                    break;
                case TokenKind.GreaterOrEqual:
                    binaryOp = BinaryOperator.GreaterOrEqual;
                    break;
                case TokenKind.Less:
                    binaryOp = BinaryOperator.Less;
                    break;
                case TokenKind.LessOrEqual:
                    binaryOp = BinaryOperator.LessOrEqual;
                    break;
                case TokenKind.Equal:
                    binaryOp = BinaryOperator.Equal;
                    break;
                case TokenKind.NotEqual:
                    binaryOp = BinaryOperator.NotEqual;
                    break;
                case TokenKind.In:
                    binaryOp = BinaryOperator.In;
                    break;
                case TokenKind.Is:
                    binaryOp = negated ? BinaryOperator.IsNot : BinaryOperator.Is;
                    break;
                default:
                    binaryOp = BinaryOperator.Add;
                    break;
            }
            // Each comparison is evaluated immediately, and the result becomes the left operand of
            // the next one.
            left = EvaluateBinary(left, right, binaryOp);
            if (left == null)
                return null;
        }
        return left;
    }

    private PropertyBase ParseFactor() {
        // Reads one operand with its prefix operators, then hands any trailing ., ?. or [ to
        // ParseDesignator.
        PropertyBase result;
        switch (tokenizer.Token) {
            // not applies to a single factor, so "not a = b" negates a before comparing.
            case TokenKind.Not:
                tokenizer.Next();
                result = ParseFactor();
                if (result == null)
                    return null;
                result = EvaluateUnary(UnaryOperator.Not, result);
                break;
            // Unary minus and plus take a whole term, so -2*3 parses as -(2*3), which is -6.
            case TokenKind.Minus:
                tokenizer.Next();
                result = ParseTerm();
                if (result == null)
                    return null;
                result = EvaluateUnary(UnaryOperator.Negate, result);
                break;
            case TokenKind.Plus:
                tokenizer.Next();
                result = ParseTerm();
                if (result == null)
                    return null;
                result = EvaluateUnary(UnaryOperator.Plus, result);
                break;
            // nil becomes a ValueProperty with a null raw value, which the null checks in
            // EvaluateBinary and CastTo recognise.
            case TokenKind.Nil:
                tokenizer.Next();
                result = new ValueProperty(this, "nil", null);
                break;
            case TokenKind.OpenParen:
                tokenizer.Next();
                result = ParseExpression();
                if (result == null)
                    return null;
                if (tokenizer.Token != TokenKind.CloseParen)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEClosingParenthesisExpected);
                tokenizer.Next();
                break;
            // Adjacent string and char literals are merged by ParseStringLiteral, which advances
            // the tokenizer itself.
            case TokenKind.StringLiteral:
            case TokenKind.CharLiteral:
                result = ParseStringLiteral();
                break;
            // The literal parsers read the current token without advancing, so Next follows each
            // of them.
            case TokenKind.IntegerLiteral:
            case TokenKind.HexLiteral:
            case TokenKind.BinaryLiteral:
                result = ParseIntegerLiteral();
                tokenizer.Next();
                break;
            // Float literals follow the same rule of being read first and then skipped.
            case TokenKind.FloatLiteral:
                result = ParseFloatLiteral();
                tokenizer.Next();
                break;
            case TokenKind.True:
                tokenizer.Next();
                result = new ValueProperty(this, "true", true);
                break;
            case TokenKind.False:
                tokenizer.Next();
                result = new ValueProperty(this, "false", false);
                break;
            // Names go through ParseDesignator with no owner, so it starts with ParseIdentifier
            // and then handles trailing member access and indexing.
            case TokenKind.Identifier:
            case TokenKind.Self:
            case TokenKind.Inherited:
            case TokenKind.Result:
                result = ParseDesignator(null);
                if (result == null)
                    return null;
                break;
            default:
                throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESyntaxError);
        }
        // Trailing selectors also apply after literals and parenthesised expressions, as in
        // (a).Name.
        if (tokenizer.Token == TokenKind.QuestionDot || tokenizer.Token == TokenKind.Dot || tokenizer.Token == TokenKind.OpenBracket)
            result = ParseDesignator(result);
        return result;
    }

    private PropertyBase ParseSimpleExpression() {
        // Additive level: +, -, or and xor, left-associative, each pair evaluated at once.
        PropertyBase left = ParseTerm();
        if (left == null)
            return null;
        // + on strings and chars concatenates; that case is handled inside EvaluateBinary.
        while (tokenizer.Token == TokenKind.Plus || tokenizer.Token == TokenKind.Minus || tokenizer.Token == TokenKind.Or || tokenizer.Token == TokenKind.Xor) {
            TokenKind op = tokenizer.Token;
            tokenizer.Next();
            PropertyBase right = ParseTerm();
            if (right == null)
                return null;
            BinaryOperator binaryOp;
            switch (op) {
                case TokenKind.Plus:
                    binaryOp = BinaryOperator.Add;
                    break;
                case TokenKind.Minus:
                    binaryOp = BinaryOperator.Subtract;
                    break;
                case TokenKind.Or:
                    binaryOp = BinaryOperator.Or;
                    break;
                case TokenKind.Xor:
                    binaryOp = BinaryOperator.Xor;
                    break;
                default:
                    binaryOp = BinaryOperator.Add;
                    break;
            }
            left = EvaluateBinary(left, right, binaryOp);
            if (left == null)
                return null;
        }
        return left;
    }

    private PropertyBase ParseTerm() {
        // Multiplicative level: *, /, div, mod, and, shl, shr and as, left-associative.
        PropertyBase left = ParseFactor();
        if (left == null)
            return null;
        while (tokenizer.Token == TokenKind.Asterisk || tokenizer.Token == TokenKind.Slash || tokenizer.Token == TokenKind.Div
            || tokenizer.Token == TokenKind.Mod || tokenizer.Token == TokenKind.And || tokenizer.Token == TokenKind.Shl
            || tokenizer.Token == TokenKind.Shr || tokenizer.Token == TokenKind.As) {
            TokenKind op = tokenizer.Token;
            tokenizer.Next();
            PropertyBase right = ParseFactor();
            if (right == null)
                return null;
            BinaryOperator binaryOp;
            switch (op) {
                case TokenKind.Asterisk:
                    binaryOp = BinaryOperator.Multiply;
                    break;
                // / and div both map to Divide.
                case TokenKind.Slash:
                case TokenKind.Div:
                    binaryOp = BinaryOperator.Divide;
                    break;
                case TokenKind.And:
                    binaryOp = BinaryOperator.And;
                    break;
                case TokenKind.Mod:
                    binaryOp = BinaryOperator.Mod;
                    break;
                case TokenKind.Shl:
                    binaryOp = BinaryOperator.Shl;
                    break;
                case TokenKind.Shr:
                    binaryOp = BinaryOperator.Shr;
                    break;
                // as sits at this level, so a as T binds tighter than + and comparisons.
                case TokenKind.As:
                    binaryOp = BinaryOperator.As;
                    break;
                default:
                    binaryOp = BinaryOperator.Add;
                    break;
            }
            left = EvaluateBinary(left, right, binaryOp);
            if (left == null)
                return null;
        }
        return left;
    }

    private PropertyBase ParseStringLiteral() {
        // Merges a run of adjacent string and char literals into one value.
        string text = "";
        bool afterString = false;
        bool joined = false;
        while (tokenizer.Token == TokenKind.StringLiteral || tokenizer.Token == TokenKind.CharLiteral) {
            if (tokenizer.Token == TokenKind.StringLiteral) {
                // Two string literals written apart arrive as separate tokens (a doubled quote
                // inside one, 'It''s', is one token), so a quote is inserted between them: 'It' 's'
                // reads as It's. A third string literal in a row ends the text.
                if (afterString)
                    break;
                afterString = true;
                string part = EvaluatorUtils.UnquoteString(tokenizer.TokenValue);
                if (part == null)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESyntaxError);
                text += part;
                tokenizer.Next();
                if (tokenizer.Token == TokenKind.StringLiteral && !joined) {
                    text += "'";
                    joined = true;
                    afterString = false;
                }
            } else {
                // A char literal resets both flags, so 'a'#13'b' reads as the three characters a,
                // carriage return, b.
                afterString = joined = false;
                try {
                    text = text + EvaluatorUtils.ParseCharCode(tokenizer.TokenValue);
                } catch {
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESyntaxError);
                }
                tokenizer.Next();
            }
        }
        // One character gives a Char and anything else a String: 'x' and #65 are Chars, 'ab' and
        // '' are Strings.
        if (text.Length == 1)
            return new ValueProperty(this, text, text[0]);
        return new ValueProperty(this, text, text);
    }

    private PropertyBase ParseFloatLiteral() {
        // The invariant culture makes 1.5 parse the same whatever the machine's decimal separator
        // is.
        try {
            return new ValueProperty(this, tokenizer.TokenValue, double.Parse(tokenizer.TokenValue, System.Globalization.CultureInfo.InvariantCulture));
        } catch {
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESyntaxError);
        }
    }

    private PropertyBase ParseIntegerLiteral() {
        // The literal's type depends on its value and form. Example: 5 gives Integer. $FF gives
        // Cardinal 255, since hex never gives Integer. 3000000000 gives Cardinal. A hex value that
        // ParseInteger returns as negative gives UInt64 of the same bits, and anything else gives
        // Int64.
        bool isHex;
        long number = EvaluatorUtils.ParseInteger(tokenizer.TokenText, out isHex);
        object value;
        // Negative decimal values never arrive here, because minus is parsed as a unary operator.
        if (!isHex && number >= int.MinValue && number <= int.MaxValue)
            value = (int)number;
        else if (number <= uint.MaxValue && number >= 0)
            value = (uint)number;
        else if (isHex && number < 0)
            value = (ulong)number;
        else
            value = number;
        return new ValueProperty(this, tokenizer.TokenText, value);
    }

    private PropertyBase ParseIdentifier() {
        // Resolves the first name of a designator. The order is: the version name, locals and
        // parameters, members of the current class and its bases, types by name, the ASSIGNED
        // intrinsic, and finally dotted namespace-qualified type names.
        Microsoft.VisualStudio.Debugger.Interop.IDebugField[] members = null;
        Microsoft.VisualStudio.Debugger.Interop.IDebugField field;
        PropertyBase result;
        string name;
        Microsoft.VisualStudio.Debugger.Interop.IDebugField[] genericArgs;
        string qualifiedName;
        switch (tokenizer.Token) {
            // Self is a property over the instance type, with the frame's generic pairs; it fails
            // when the method has no instance.
            case TokenKind.Self:
                field = GetThisType();
                if (field == null)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESelfUnavailable);
                result = new InternalDebugProperty(this, field, null, GetGenericContext());
                tokenizer.Next();
                break;

            case TokenKind.Identifier:
                name = tokenizer.TokenText;
                // A fixed name returns the evaluator's version text with the process bitness,
                // without any symbol lookup.
                if (name == "Prirara_Expression_Evaluator_Version") {
                    result = new ValueProperty(this, name, "Prirara Native Expression Evaluator 1.1 (" + (System.IntPtr.Size == 8 ? "x64" : "x86") + ")");
                    tokenizer.Next();
                    break;
                }
                // Locals and parameters hide members and types of the same name.
                field = FindLocal(tokenizer.TokenValue);
                if (field != null) {
                    tokenizer.Next();
                    result = new InternalDebugProperty(this, field, null, GetGenericContext());
                    break;
                }
                // result here is an implicit owner, Self or the declaring type in a static
                // context, so that a bare member name behaves as an access on that owner.
                field = GetThisType();
                if (field != null) {
                    result = new InternalDebugProperty(this, field, null, GetGenericContext());
                } else {
                    field = SubstituteGenericType(GetGenericContext(), GetDeclaringType());
                    result = new InternalDebugProperty(this, field, null, GetGenericContext());
                }
                // FindMembers replaces genericArgs with the pairs of the type where the member was
                // found.
                genericArgs = GetGenericContext();
                members = FindMembers(ref genericArgs, GetClassField(result.GetMyType()), name);
                // When no member matches, the implicit owner is dropped and the name is tried as a
                // type.
                if (members == null || members.Length == 0) {
                    result = null;
                    members = FindTypes(name);
                }
                // Neither member nor type: try the intrinsic, then read a dotted name. Example:
                // System.Text.StringBuilder tries "System.Text" and then
                // "System.Text.StringBuilder", stopping at the first type found.
                if (members == null || members.Length == 0) {
                    result = ParseIntrinsic(name);
                    if (result != null)
                        break;
                    // Segments are appended one at a time, and a token that is not an identifier
                    // after a dot stops the search.
                    qualifiedName = name;
                    tokenizer.Next();
                    while (tokenizer.Token == TokenKind.Dot) {
                        tokenizer.Next();
                        if (tokenizer.Token != TokenKind.Identifier)
                            break;
                        qualifiedName = qualifiedName + "." + tokenizer.TokenText;
                        tokenizer.Next();
                        members = FindTypes(qualifiedName);
                        if (members != null && members.Length != 0) {
                            result = ResolveMember(result, genericArgs, members, name, false);
                            break;
                        }
                    }
                    if (result != null)
                        break;
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEUnknownIdentifierFormat(name));
                }
                // Advanced before ResolveMember because it reads the next token to look for ( or
                // [.
                tokenizer.Next();
                result = ResolveMember(result, genericArgs, members, name, false);
                break;

            // Result must name exactly one field of the current method; the method itself becomes
            // the owner, with IgnoreStatic applied.
            case TokenKind.Result:
                members = FindFields(GetCurrentMethod(), "Result");
                if (members == null || members.Length != 1)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEMethodDoesNotHaveAResult);
                result = new InternalDebugProperty(this, GetCurrentMethod(), null, GetGenericContext());
                ((InternalDebugProperty)result).IgnoreStatic();
                result = new InternalDebugProperty(this, members[0], result, null);
                tokenizer.Next();
                break;

            default:
                throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESyntaxError);
        }
        return result;
    }

    /// <summary>
    /// Tries the name as written, then prefixed with each namespace in use at the address, in the
    /// order returned. The first hit wins and gives a one-element array; no hit gives null.
    /// </summary>
    private Microsoft.VisualStudio.Debugger.Interop.IDebugField[] FindTypes(string aName) {
        Microsoft.VisualStudio.Debugger.Interop.IDebugField type;
        SymbolProvider.GetTypeByName(aName, Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out type);
        if (type != null)
            return new Microsoft.VisualStudio.Debugger.Interop.IDebugField[] { type };
        // The namespace list is cached on the first call.
        string[] namespaces = GetUsedNamespaces();
        for (int index = 0; index < namespaces.Length; index++) {
            SymbolProvider.GetTypeByName(namespaces[index] + "." + aName, Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseInsensitive, out type);
            if (type != null)
                return new Microsoft.VisualStudio.Debugger.Interop.IDebugField[] { type };
        }
        return null;
    }

    private Microsoft.VisualStudio.Debugger.Interop.IDebugField FindLocal(string aName) {
        // Compares with == against the normalized names. Locals come before parameters, so a local
        // hides a parameter of the same name.
        LoadLocals();
        for (int index = 0; index < localNames.Length; index++) {
            if (localNames[index] == aName)
                return localFields[index];
        }
        return null;
    }

    private string[] GetUsedNamespaces() {
        // Cached after the first call, including an empty array when the address reports no
        // namespaces.
        if (usedNamespaces != null)
            return usedNamespaces;
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields namespaces;
        SymbolProvider.GetNamespacesUsedAtAddress(Address, out namespaces);
        if (namespaces == null) {
            usedNamespaces = new string[0];
            return usedNamespaces;
        }
        uint count;
        namespaces.GetCount(out count);
        usedNamespaces = new string[count];
        var current = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[1];
        for (int index = 0; index < usedNamespaces.Length; index++) {
            count = 1;
            namespaces.Next(1, current, ref count);
            BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
            ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)current[0]).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out info);
            // The short name is used when present, else the full name.
            usedNamespaces[index] = info.bstrName == null ? info.bstrFullName : info.bstrName;
        }
        return usedNamespaces;
    }

    private void LoadLocals() {
        // Fills localNames and localFields for the current method: locals at the front, parameters
        // after them.
        if (localsLoaded)
            return;
        // Set before loading, so loading is attempted at most once per instance.
        localsLoaded = true;
        var method = GetCurrentMethod() as Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField;
        uint localCount, paramCount;
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields locals, parameters;
        method.EnumParameters(out parameters);
        method.EnumLocals(Address, out locals);
        if (locals != null)
            locals.GetCount(out localCount);
        else
            localCount = 0;
        if (parameters != null)
            parameters.GetCount(out paramCount);
        else
            paramCount = 0;
        // Both arrays hold locals plus parameters. Example: 2 locals and 1 parameter give [local0,
        // local1, param0].
        localNames = new string[localCount + paramCount];
        localFields = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[localCount + paramCount];
        if (localCount > 0)
            locals.Next(localCount, localFields, ref localCount);
        if (paramCount > 0) {
            var paramFields = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[paramCount];
            parameters.Next(paramCount, paramFields, ref paramCount);
            // Parameters are copied in after the locals, at offset localCount.
            System.Array.Copy(paramFields, 0L, localFields, (long)localCount, (long)paramCount);
        }
        // Names are normalized the same way ParseIntrinsic normalizes its argument.
        for (int index = 0; index < localFields.Length; index++) {
            BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
            ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)localFields[index]).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out info);
            localNames[index] = EvaluatorUtils.NormalizeIdentifier(info.bstrName);
        }
    }

    private PropertyBase ResolveMember(PropertyBase aOwner, Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs, Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aCandidates, string aName, bool aNullConditional) {
        // Turns a list of same-named candidates into a value. Only the category that compares
        // greatest in ValueKind order is kept; properties become calls to their getters, and the
        // kind then decides whether to cast, read a field, or invoke a method.
        memberResolved = true;
        ValueKind kind = GetFieldCategory(aCandidates[0]);
        // Candidates of lower categories are dropped. Example: when both a field and a method
        // match, only the one whose ValueKind compares greater survives.
        for (int index = 1; index < aCandidates.Length; index++) {
            ValueKind candidateKind = GetFieldCategory(aCandidates[index]);
            if (candidateKind > kind)
                kind = candidateKind;
        }
        // Dropped entries are nulled first and then compacted into a new array if any were
        // removed.
        int count = aCandidates.Length;
        for (int index = 0; index < aCandidates.Length; index++) {
            if (GetFieldCategory(aCandidates[index]) != kind) {
                aCandidates[index] = null;
                count--;
            }
        }
        if (count != aCandidates.Length) {
            var remaining = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[count];
            count = 0;
            for (int index = 0; index < aCandidates.Length; index++) {
                if (aCandidates[index] != null) {
                    remaining[count] = aCandidates[index];
                    count++;
                }
            }
            aCandidates = remaining;
        }

        Microsoft.VisualStudio.Debugger.Interop.IDebugPropertyField[] properties = null;
        // Properties are handled as methods on their getters. The original property fields are
        // kept in a parallel array so the result can be linked back to the property afterwards.
        if (kind == ValueKind.Property) {
            kind = ValueKind.Method;
            properties = new Microsoft.VisualStudio.Debugger.Interop.IDebugPropertyField[aCandidates.Length];
            for (int index = 0; index < aCandidates.Length; index++) {
                Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField getter;
                properties[index] = aCandidates[index] as Microsoft.VisualStudio.Debugger.Interop.IDebugPropertyField;
                properties[index].GetPropertyGetter(out getter);
                aCandidates[index] = getter;
            }
        }

        PropertyBase result;
        PropertyBase[] args;
        switch (kind) {
            case ValueKind.Type:
                // A type name followed by ( is a cast, TypeName(expr), through CastTo; an
                // incompatible value gives nil, not an error.
                if (tokenizer.Token == TokenKind.OpenParen) {
                    args = ParseArguments(properties != null);
                    if (args == null)
                        return null;
                    if (args.Length != 1)
                        throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEClosingParenthesisExpected);
                    aOwner = CastTo(args[0], aCandidates[0] as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField);
                    if (aOwner != null)
                        return aOwner;
                    return new ValueProperty(this, "", null);
                }
                // A type without a following ( becomes a value that stands for the type, as used
                // in TypeName.StaticMember.
                result = new InternalDebugProperty(this, aCandidates[0], aOwner, aGenericArgs);
                if (!result.IsStatic && aOwner != null && aOwner.IsStatic)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEECannotCAllInstanceMembersOnTypes);
                return result;

            case ValueKind.Field:
                // With ?. on a nil owner, a field access gives nil without touching the debuggee.
                if (aOwner != null && aOwner.IsNull && aNullConditional)
                    return new ValueProperty(this, "", null);
                result = new InternalDebugProperty(this, aCandidates[0], aOwner, aGenericArgs);
                if (!result.IsStatic && aOwner != null && aOwner.IsStatic)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEECannotCAllInstanceMembersOnTypes);
                return result;

            case ValueKind.Method:
                // A single method without parameters needs no parentheses: "Count" and "Count()"
                // both call it. A property getter reads no argument list at all here.
                if (aCandidates.Length == 1 && !HasArguments(aCandidates[0] as Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField)) {
                    if (properties == null) {
                        args = ParseArguments(false);
                        if (args == null)
                            return null;
                        if (args.Length != 0)
                            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEENoOverloadForXWithTheseParametersFormat(aName));
                    }
                    if (aOwner != null && aOwner.IsNull && aNullConditional)
                        return new ValueProperty(this, "", null);
                    // When the debugger asks for no side effects, real methods are refused;
                    // property getters still run.
                    if (((uint)EvalFlags & EvalNoSideEffects) != 0 && properties == null)
                        throw new SideEffectException();
                    result = InvokeMethod(aOwner, aGenericArgs, (uint)EvalFlags, (Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField)aCandidates[0], null);
                    if (!result.IsStatic && aOwner != null && aOwner.IsType)
                        throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEECannotCallInstanceMemberXOnStaticTypeFormat(aName));
                    if (result is ObjectFieldProperty && properties != null)
                        ((ObjectFieldProperty)result).PropertyField = properties[0];
                    return result;
                }
                // Otherwise arguments are parsed, in brackets for indexed properties and in
                // parentheses for methods, and an overload is chosen by argument types.
                args = ParseArguments(properties != null);
                if (args == null)
                    return null;
                // The owner's generic pairs resolve the parameter types, or the frame's pairs when
                // there is no owner.
                var method = SelectOverload(aOwner == null ? GetGenericContext() : aOwner.GetMyGenInfo(), aCandidates, args) as Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField;
                if (method == null)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEENoOverloadForXWithTheseParametersFormat(aName));
                if (((uint)EvalFlags & EvalNoSideEffects) != 0 && properties == null)
                    throw new SideEffectException();
                if (aOwner != null && aOwner.IsNull && aNullConditional)
                    return new ValueProperty(this, "", null);
                BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
                ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)method).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_MODIFIERS, out info);
                // An instance method called with no owner or on a type name is refused before
                // anything runs in the debuggee.
                if ((aOwner == null || aOwner.IsType) && ((uint)info.dwModifiers & ModStatic) == 0)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEECannotCallInstanceMemberXOnStaticTypeFormat(aName));
                result = InvokeMethod(aOwner, aGenericArgs, (uint)EvalFlags, method, args);
                // The parsed arguments are attached to the result as its children.
                if (result is ObjectFieldProperty)
                    ((ObjectFieldProperty)result).Children = args;
                if (!result.IsStatic && aOwner != null && aOwner.IsStatic)
                    throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEECannotCallInstanceMemberXOnStaticTypeFormat(aName));
                // Since aCandidates now holds getters, the chosen getter's position finds its
                // property in the parallel array.
                if (properties != null) {
                    int propertyIndex = System.Array.IndexOf(aCandidates, method);
                    if (propertyIndex >= 0)
                        ((ObjectFieldProperty)result).PropertyField = properties[propertyIndex];
                }
                return result;

            default:
                return null;
        }
    }

    private Microsoft.VisualStudio.Debugger.Interop.IDebugField SelectOverload(Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs, Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aCandidates, PropertyBase[] aArgs) {
        // Keeps every candidate with the same number of parameters whose parameters all accept the
        // argument types. Candidates are visited from last to first, and the first one kept is
        // returned.
        var matches = new System.Collections.Generic.List<MethodCandidate>(aCandidates.Length);
        // Because of the reverse walk, the chosen overload is the compatible one that appears last
        // in the candidate list.
        for (int index = aCandidates.Length - 1; index >= 0; index--) {
            var candidate = new MethodCandidate(this, aCandidates[index] as Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField, aGenericArgs);
            if (candidate.ParameterCount == aArgs.Length) {
                for (int argIndex = 0; argIndex < candidate.ParameterCount; argIndex++) {
                    if (!candidate.IsParameterCompatible(argIndex, GetClassField(aArgs[argIndex].GetMyType()))) {
                        candidate = null;
                        break;
                    }
                }
                if (candidate != null)
                    matches.Add(candidate);
            }
        }
        // No compatible overload gives null, and ResolveMember reports that as no matching
        // overload.
        if (matches.Count == 0)
            return null;
        return matches[0].MethodField;
    }

    private PropertyBase[] ParseArguments(bool aBrackets) {
        // Bracket mode needs [ and otherwise returns no arguments without consuming anything.
        // Parenthesis mode accepts () as empty, and no ( at all also gives an empty list without
        // consuming.
        if (aBrackets) {
            if (tokenizer.Token == TokenKind.OpenBracket)
                tokenizer.Next();
            else
                return new PropertyBase[0];
        } else if (tokenizer.Token == TokenKind.OpenParen) {
            // The ( is consumed before checking for an immediately following ), so () leaves the
            // tokenizer after the ).
            tokenizer.Next();
            if (tokenizer.Token == TokenKind.CloseParen) {
                tokenizer.Next();
                return new PropertyBase[0];
            }
        } else
            return new PropertyBase[0];

        // Arguments are full expressions separated by commas. A null argument aborts with null,
        // and a missing comma or closer raises the comma-expected error.
        var args = new System.Collections.Generic.List<PropertyBase>(2);
        while (true) {
            PropertyBase arg = ParseExpression();
            if (arg == null)
                return null;
            args.Add(arg);
            if (tokenizer.Token == (aBrackets ? TokenKind.CloseBracket : TokenKind.CloseParen)) {
                tokenizer.Next();
                return args.ToArray();
            }
            if (tokenizer.Token != TokenKind.Comma)
                throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEECommaExpected);
            tokenizer.Next();
        }
    }

    private PropertyBase ParseDesignator(PropertyBase aOwner) {
        // Applies a chain of selectors to a value: .name, ?.name and [index]. Each round consumes
        // one selector and sets more to continue; any other token ends the chain, leaving that
        // token for the caller.
        bool nullConditional;
        Microsoft.VisualStudio.Debugger.Interop.IDebugContainerField container;
        Microsoft.VisualStudio.Debugger.Interop.IDebugClassField classField;
        PropertyBase[] indexes;
        Microsoft.VisualStudio.Debugger.Interop.IDebugField[] members;
        Microsoft.VisualStudio.Debugger.Interop.IDebugEnumField enumField;
        ulong enumValue;
        string name;
        // With no owner the chain starts from ParseIdentifier.
        PropertyBase current = aOwner;
        bool more = true;
        if (current == null)
            current = ParseIdentifier();
        if (current == null)
            return null;
        while (more) {
            more = false;
            Microsoft.VisualStudio.Debugger.Interop.IDebugField[] genericArgs;
            switch (tokenizer.Token) {
                case TokenKind.Dot:
                case TokenKind.QuestionDot:
                    nullConditional = tokenizer.Token == TokenKind.QuestionDot;
                    tokenizer.Next();
                    if (tokenizer.Token != TokenKind.Identifier)
                        throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEIdentifierExpected);
                    // A value that stands for a type searches the type itself (its field); an
                    // instance searches its value type.
                    if (current.IsStatic)
                        container = GetClassField(current.GetField());
                    else
                        container = GetClassField(current.GetMyType());
                    members = null;
                    // Arrays search members of System.Array, found by a case-sensitive name
                    // lookup.
                    if (current.IsArray) {
                        Microsoft.VisualStudio.Debugger.Interop.IDebugField arrayType;
                        SymbolProvider.GetTypeByName("System.Array", Microsoft.VisualStudio.Debugger.Interop.NAME_MATCH.nmCaseSensitive, out arrayType);
                        container = (Microsoft.VisualStudio.Debugger.Interop.IDebugClassField)arrayType;
                    }
                    genericArgs = current.GetMyGenInfo();
                    // FindMembers replaces genericArgs with the pairs of the type where the member
                    // was found, and those pairs go to ResolveMember.
                    if (container != null) {
                        members = FindMembers(ref genericArgs, (Microsoft.VisualStudio.Debugger.Interop.IDebugClassField)container, tokenizer.TokenValue);
                    } else {
                        // Without a class container an enum-typed value can still take .Name,
                        // giving the member's value typed as the enum. more is set even when the
                        // name is unknown, and then the token is not consumed.
                        enumField = current.GetMyType() as Microsoft.VisualStudio.Debugger.Interop.IDebugEnumField;
                        if (enumField != null) {
                            name = tokenizer.TokenText;
                            if (enumField.GetValueFromStringCaseInsensitive(name, out enumValue) == 0) {
                                current = new ValueProperty(this, tokenizer.TokenText, enumValue);
                                current.OverrideType = enumField;
                                tokenizer.Next();
                            }
                            more = true;
                            break;
                        }
                    }
                    // ?. before an unknown member skips the name and any following [...] or (...),
                    // ignoring parse errors, and gives nil. A plain . raises the
                    // unknown-identifier error.
                    if (members == null || members.Length == 0) {
                        if (nullConditional) {
                            try {
                                tokenizer.Next();
                                ParseArguments(true);
                                ParseArguments(false);
                            } catch {
                            }
                            current = new ValueProperty(this, "", null);
                            more = true;
                        } else
                            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEUnknownIdentifierFormat(tokenizer.TokenText));
                    } else {
                        // The name is captured before Next, since ResolveMember needs it for
                        // messages while the tokenizer moves on to its arguments.
                        name = tokenizer.TokenText;
                        tokenizer.Next();
                        current = ResolveMember(current, genericArgs, members, name, nullConditional);
                        if (current == null)
                            return null;
                        more = true;
                    }
                    break;

                // Indexing first looks for a default indexer on the class or its bases, to be
                // called like an indexed property. Arrays without one use GetArrayElement; when
                // neither applies the loop ends with [ left unread.
                case TokenKind.OpenBracket:
                    container = GetClassField(current.GetMyType());
                    classField = container as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField;
                    if (classField != null) {
                        // The class chain is walked upward until some level names a default
                        // indexer.
                        do {
                            classField.GetDefaultIndexer(out name);
                            if (!string.IsNullOrEmpty(name))
                                break;
                            classField = GetClassField(GetBaseClass(classField, current.GetMyGenInfo()));
                        } while (classField != null);
                    } else
                        name = null;
                    // The indexer's name is looked up as a member on the value's class, and
                    // ResolveMember then parses the bracketed arguments.
                    if (!string.IsNullOrEmpty(name)) {
                        genericArgs = current.GetMyGenInfo();
                        members = FindMembers(ref genericArgs, container as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField, name);
                        if (members != null && members.Length != 0) {
                            current = ResolveMember(current, genericArgs, members, name, false);
                            if (current == null)
                                return null;
                            more = true;
                        }
                    } else if (current.IsArray) {
                        // One index per dimension, each converted with ToInt.
                        indexes = ParseArguments(true);
                        current = GetArrayElement(current, indexes);
                        more = true;
                    }
                    break;
            }
        }
        return current;
    }

    /// <summary>
    /// Converts literals from their raw value and other properties through GetValue. Any failure,
    /// including overflow, becomes the invalid-integer error; fractions are rounded by
    /// System.Convert, so 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    internal int ToInt(PropertyBase aValue) {
        try {
            if (aValue is ValueProperty)
                return System.Convert.ToInt32(((ValueProperty)aValue).RawValue);
            return System.Convert.ToInt32(GetValue(aValue));
        } catch {
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidIntegerValue);
        }
    }

    private PropertyBase GetArrayElement(PropertyBase aArray, PropertyBase[] aIndexes) {
        // Addresses one element of a debuggee array. The number of indexes must equal the rank,
        // and FlattenIndex reports an out-of-range index as uint.MaxValue.
        ArrayBounds bounds = GetArrayBounds(aArray as FieldPropertyBase);
        if (bounds == null)
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidArray);
        // Example: a two-dimensional array indexed with a single index raises the count mismatch
        // error with 1 and 2.
        if (bounds.lengths.Length != aIndexes.Length)
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEArrayElementCountMismatchFormat(aIndexes.Length, bounds.lengths.Length));
        int[] indexes = new int[aIndexes.Length];
        for (int index = 0; index < indexes.Length; index++)
            indexes[index] = ToInt(aIndexes[index]);
        // The flat index and the bounds go into a property that reads the element when it is
        // displayed.
        uint flatIndex = bounds.FlattenIndex(indexes);
        if (flatIndex == uint.MaxValue)
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEIndexOutOfRange);
        return new DebugArrayIndexObject(this, bounds, flatIndex);
    }

    public static int ClassifyType(Microsoft.VisualStudio.Debugger.Interop.IDebugField aType, out bool isArray, out bool isInterface) {
        // Classifies a type by its symbol name, with byte size deciding the width of the generic
        // numeric names. Example: "whole" of size 4 gives TypeInt32, and "real" of size 8 gives
        // TypeDouble. Names that are not recognised fall through to the kind bits.
        if (aType == null) {
            isArray = false;
            isInterface = false;
            return TypeUnknown;
        }
        BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
        uint kind;
        uint size;
        aType.GetKind(out kind);
        aType.GetSize(out size);
        ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aType).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME | Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_MODIFIERS, out info);
        isArray = false;
        isInterface = false;
        int result = TypeUnknown;
        // Named System primitives, Object and System.Array return before the kind bits are
        // examined, so their array and interface outputs stay false.
        switch (info.bstrName) {
            case "whole":
            case "short":
                // A size not listed leaves the result unknown, and the kind tests below decide.
                switch (size) {
                    case 1: result = TypeSByte; break;
                    case 2: result = TypeInt16; break;
                    case 4: result = TypeInt32; break;
                    case 8: result = TypeInt64; break;
                }
                break;
            case "uwhole":
            case "ushort":
                switch (size) {
                    case 1: result = TypeByte; break;
                    case 2: result = TypeUInt16; break;
                    case 4: result = TypeUInt32; break;
                    case 8: result = TypeUInt64; break;
                }
                break;
            case "real":
                switch (size) {
                    case 4: result = TypeSingle; break;
                    case 8: result = TypeDouble; break;
                }
                break;
            case "System.Boolean":
            case "bool":
                return TypeBoolean;
            case "char":
            case "System.Char":
                return TypeChar;
            case "System.String":
            case "string":
                return TypeString;
            case "System.SByte":
                return TypeSByte;
            case "System.Int16":
                return TypeInt16;
            case "System.Int32":
                return TypeInt32;
            case "System.Int64":
                return TypeInt64;
            case "System.Byte":
                return TypeByte;
            case "System.UInt16":
                return TypeUInt16;
            case "System.UInt32":
                return TypeUInt32;
            case "System.UInt64":
                return TypeUInt64;
            case "System.Single":
                return TypeSingle;
            case "System.Double":
                return TypeDouble;
            case "object":
            case "System.Object":
                return TypeObject;
            case "System.Array":
                return TypeArray;
        }
        // Only the size-dependent names reach this check with a known result.
        if (result != TypeUnknown)
            return result;
        // Enums return TypeEnum. Array and interface bits only set the outputs, and the code stays
        // TypeUnknown.
        if ((kind & KindEnum) != 0)
            return TypeEnum;
        if ((kind & KindArray) != 0)
            isArray = true;
        if ((kind & KindInterface) != 0)
            isInterface = true;
        return TypeUnknown;
    }

    public bool HasArguments(Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField aMethod) {
        // True when the method declares at least one argument. A null method or a missing
        // enumerator counts as none.
        if (aMethod == null)
            return false;
        Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields arguments;
        aMethod.EnumArguments(out arguments);
        if (arguments == null)
            return false;
        uint count;
        arguments.GetCount(out count);
        return count != 0;
    }

    public static ValueKind GetFieldCategory(Microsoft.VisualStudio.Debugger.Interop.IDebugField aField) {
        // Categories are tested in fixed order: method bits first, then getter or property bits,
        // then variable bits. Anything else is a Type. Null gives None.
        if (aField == null)
            return ValueKind.None;
        uint kind;
        aField.GetKind(out kind);
        // A field with both method and property bits therefore counts as a Method.
        if ((kind & KindMethodOrSetter) != 0)
            return ValueKind.Method;
        if ((kind & KindPropertyGetter) != 0 || (kind & KindProperty) != 0)
            return ValueKind.Property;
        if ((kind & KindVariable) != 0)
            return ValueKind.Field;
        return ValueKind.Type;
    }

    internal System.Type GetFieldSystemType(PropertyBase aValue) {
        // Maps a property's type to the .NET type used for reading and writing it, with the same
        // name and size rules as GetValue. Null for untyped values and non-primitive types.
        Microsoft.VisualStudio.Debugger.Interop.IDebugField type = aValue.GetMyType();
        if (type == null)
            return null;
        uint size;
        type.GetSize(out size);
        BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
        ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)type).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out info);
        return MapToSystemType(size, info);
    }

    public string GetTypeName(Microsoft.VisualStudio.Debugger.Interop.IDebugField aType) {
        // Builds a display name. Non-class primitives get Pascal-style names (SmallInt, Integer,
        // Cardinal, Word, ShortInt). Constructed generics become Name<A,B>, with each argument
        // named by this method, and arrays become "array of X". A null type gives "NULL".
        if (aType == null)
            return "NULL";
        BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
        ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aType).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out info);
        Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_KIND kind;
        ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aType).GetKind(out kind);
        bool y;
        // Only fields without the class bit use the primitive names, so a primitive reported as a
        // class keeps its symbol name.
        if (((uint)kind & KindClass) == 0) {
            switch (ClassifyType(aType, out y, out y)) {
                case TypeBoolean: return "Boolean";
                case TypeByte: return "Byte";
                case TypeChar: return "Char";
                case TypeDouble: return "Double";
                case TypeInt16: return "SmallInt";
                case TypeInt32: return "Integer";
                case TypeInt64: return "Int64";
                case TypeIntPtr: return "IntPtr";
                case TypeObject: return "Object";
                case TypeSByte: return "ShortInt";
                case TypeSingle: return "Single";
                case TypeString: return "String";
                case TypeUInt16: return "Word";
                case TypeUInt32: return "Cardinal";
                case TypeUInt64: return "UInt64";
                case TypeUIntPtr: return "UIntPtr";
                case TypeVoid: return "Void";
            }
        }
        // A generic instance with zero type arguments falls through to its plain name.
        var instance = aType as Microsoft.VisualStudio.Debugger.Interop.IDebugGenericFieldInstance;
        if (instance != null) {
            uint count = 0;
            instance.TypeArgumentCount(ref count);
            if (count != 0) {
                string typeArgs = null;
                var typeArgFields = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[(int)count];
                instance.GetTypeArguments(count, typeArgFields, ref count);
                for (int index = 0; index < count; index++) {
                    if (typeArgs == null)
                        typeArgs = GetTypeName(typeArgFields[index]);
                    else
                        typeArgs = typeArgs + "," + GetTypeName(typeArgFields[index]);
                }
                return info.bstrName + "<" + typeArgs + ">";
            }
        } else if (aType is Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField) {
            ((Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField)aType).GetElementType(out aType);
            // Arrays of arrays recurse, giving "array of array of X".
            return "array of " + GetTypeName(aType);
        }
        return info.bstrName;
    }

    public System.Type MapToSystemType(uint aSize, BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO aInfo) {
        // Mirrors ClassifyType's name and size rules, but returns a .NET type. Null means the
        // value is not decoded as a primitive, and GetValue falls back to ToString.
        switch (aInfo.bstrName) {
            case "whole":
            case "short":
                switch (aSize) {
                    case 1: return typeof(sbyte);
                    case 2: return typeof(short);
                    case 4: return typeof(int);
                    case 8: return typeof(long);
                }
                return null;
            case "uwhole":
            case "ushort":
                switch (aSize) {
                    case 1: return typeof(byte);
                    case 2: return typeof(ushort);
                    case 4: return typeof(uint);
                    case 8: return typeof(ulong);
                }
                return null;
            case "real":
                switch (aSize) {
                    case 4: return typeof(float);
                    case 8: return typeof(double);
                }
                return null;
            case "System.Boolean":
            case "bool":
                return typeof(bool);
            case "char":
            case "System.Char":
                return typeof(char);
            case "System.String":
            case "string":
                return typeof(string);
            case "System.SByte":
                return typeof(sbyte);
            case "System.Int16":
                return typeof(short);
            case "System.Int32":
                return typeof(int);
            case "System.Int64":
                return typeof(long);
            case "System.Byte":
                return typeof(byte);
            case "System.UInt16":
                return typeof(ushort);
            case "System.UInt32":
                return typeof(uint);
            case "System.UInt64":
                return typeof(ulong);
            case "System.Single":
                return typeof(float);
            case "System.Double":
                return typeof(double);
            default:
                return null;
        }
    }

    internal Microsoft.VisualStudio.Debugger.Interop.IDebugObject GetParentObject(PropertyBase aValue) {
        // Finds the debuggee object of a value's owner: the owner's own object if it has one,
        // otherwise the owner's field bound against its own parent, recursively up the chain.
        aValue = aValue.GetOwner();
        if (aValue == null)
            return null;
        if (Binder == null)
            return null;
        // Recursion ends at an owner that has an object or at one with no owner, where null binds
        // the field statically.
        Microsoft.VisualStudio.Debugger.Interop.IDebugObject obj = aValue.GetObject();
        if (obj == null)
            Binder.Bind(GetParentObject(aValue), aValue.GetField(), out obj);
        return obj;
    }

    internal Microsoft.VisualStudio.Debugger.Interop.IDebugObject GetObject(PropertyBase aValue) {
        // Returns the debuggee object behind a value, binding its field against the parent object
        // when it has no object yet. The result is stored in DebugObject, so later calls reuse it.
        if (aValue == null)
            return null;
        // A stored object is returned at once; a stored null is not reused and binding is tried
        // again.
        if (aValue.DebugObject != null)
            return aValue.DebugObject;
        Microsoft.VisualStudio.Debugger.Interop.IDebugObject obj = aValue.GetObject();
        if (obj == null) {
            Microsoft.VisualStudio.Debugger.Interop.IDebugField field = aValue.GetField();
            // A property has no storage of its own, so its getter is bound instead.
            if (GetFieldCategory(field) == ValueKind.Property) {
                Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField getter;
                ((Microsoft.VisualStudio.Debugger.Interop.IDebugPropertyField)field).GetPropertyGetter(out getter);
                field = getter;
            }
            if (Binder != null)
                Binder.Bind(GetParentObject(aValue), field, out obj);
        }
        // Stored even when null, which the null check above then ignores on the next call.
        aValue.DebugObject = obj;
        return obj;
    }

    internal BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO GetFieldInfo(Microsoft.VisualStudio.Debugger.Interop.IDebugField aField) {
        // Reads only the name part of a field's info.
        BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
        ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aField).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out info);
        return info;
    }

    /// <summary>
    /// Writes aSource into the target's storage. Strings are assigned by reference, and a Char
    /// takes the source's value (its display text is quoted). Other primitives are converted from
    /// the source's display text and written as raw bytes. The result is an HRESULT, and E_FAIL is
    /// returned for constants and unsupported types.
    /// </summary>
    internal int AssignValue(PropertyBase aTarget, PropertyBase aSource) {
        // A null target, null source or target without a field is refused at once.
        int hr = E_FAIL;
        if (aTarget == null || aSource == null || aTarget.GetField() == null)
            return hr;
        System.Type type = GetFieldSystemType(aTarget);
        if (type != null) {
            BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO info;
            hr = ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aTarget.GetField()).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_MODIFIERS, out info);
            // A failed info read counts as a refusal, as does a constant target.
            if (hr != 0 || ((uint)info.dwModifiers & ModConstant) != 0)
                return E_FAIL;
            Microsoft.VisualStudio.Debugger.Interop.IDebugObject target = GetObject(aTarget);
            // A target without an instance object is bound statically.
            if (target == null)
                Binder.Bind(null, aTarget.GetField(), out target);
            if (target != null) {
                // The string case builds a new string object in the debuggee and stores a
                // reference to it; nil stores the null object.
                if (type == typeof(string)) {
                    object raw = aSource.GetRawValue();
                    if (!(raw is string) && raw != null)
                        return E_FAIL;
                    Microsoft.VisualStudio.Debugger.Interop.IDebugFunctionObject function;
                    Binder.GetFunctionObject(out function);
                    if (function == null)
                        return E_FAIL;
                    Microsoft.VisualStudio.Debugger.Interop.IDebugObject stringObject;
                    if (raw == null)
                        function.CreatePrimitiveObject(ObjectTypeNull, out stringObject);
                    else
                        function.CreateStringObject((string)raw, out stringObject);
                    return target.SetReferenceValue(stringObject);
                }
                string text = GetStringValue(aSource, 65535u, uint.MaxValue);
                // Other primitives are parsed from the source's display text with System.Convert
                // and written as raw bytes. Example: an Integer target and source text 42 give 2A
                // 00 00 00. A text Convert cannot parse throws out of this method.
                byte[] data = null;
                if (type == typeof(sbyte))
                    data = MarshalValue(System.Convert.ToSByte(text), 1);
                else if (type == typeof(short))
                    data = MarshalValue(System.Convert.ToInt16(text), 2);
                else if (type == typeof(int))
                    data = MarshalValue(System.Convert.ToInt32(text), 4);
                else if (type == typeof(long))
                    data = MarshalValue(System.Convert.ToInt64(text), 8);
                else if (type == typeof(byte))
                    data = MarshalValue(System.Convert.ToByte(text), 1);
                else if (type == typeof(ushort))
                    data = MarshalValue(System.Convert.ToUInt16(text), 2);
                else if (type == typeof(char))
                    data = System.BitConverter.GetBytes(System.Convert.ToChar(aSource.GetRawValue()));
                else if (type == typeof(bool))
                    data = MarshalValue(System.Convert.ToBoolean(text), 1);
                else if (type == typeof(uint))
                    data = MarshalValue(System.Convert.ToUInt32(text), 4);
                else if (type == typeof(ulong))
                    data = MarshalValue(System.Convert.ToUInt64(text), 8);
                else if (type == typeof(float))
                    data = MarshalValue(System.Convert.ToSingle(text, System.Globalization.CultureInfo.InvariantCulture), 4);
                else if (type == typeof(double))
                    data = MarshalValue(System.Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture), 8);
                // Types outside the list leave data null, and the HRESULT from the info read is
                // returned.
                if (data != null)
                    hr = target.SetValue(data, (uint)data.Length);
            }
        }
        return hr;
    }

    private static byte[] MarshalValue(object aValue, int aSize) {
        // Returns the first aSize bytes of the value's unmanaged layout. The buffer is as large as
        // the larger of aSize and Marshal.SizeOf, so StructureToPtr stays inside it even when the
        // caller asks for fewer bytes.
        int allocSize = System.Math.Max(aSize, System.Runtime.InteropServices.Marshal.SizeOf(aValue));
        System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(allocSize);
        try {
            System.Runtime.InteropServices.Marshal.StructureToPtr(aValue, buffer, false);
            // Only the requested width is copied out; the buffer is freed in every case.
            var data = new byte[aSize];
            for (int index = 0; index < aSize; index++)
                data[index] = System.Runtime.InteropServices.Marshal.ReadByte(buffer, index);
            return data;
        } finally {
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(buffer);
        }
    }

    internal string GetStringValue(PropertyBase aValue, uint aRadix, uint aTimeout) {
        // Gets the value's display text through GetPropertyInfo with the value flag, in the given
        // radix and timeout.
        if (aValue == null)
            return null;
        var info = new Microsoft.VisualStudio.Debugger.Interop.DEBUG_PROPERTY_INFO[1];
        aValue.GetPropertyInfo(PropertyInfoValue, aRadix, aTimeout, null, 0u, info);
        return info[0].bstrValue;
    }

    internal int EvaluateAssignment(string aExpression, uint aTimeout, PropertyBase aTarget) {
        // Evaluates aExpression as a separate expression in the same symbol context and writes its
        // value into aTarget. It returns AssignValue's HRESULT, or 0 when there is no binder or
        // target and nothing is written.
        int hr;
        if (Binder != null && aTarget != null) {
            uint flags = ParseExpressionFlag;
            // AssignValue reads the value back from its text through System.Convert, so a computed
            // or literal value is written in decimal, not in the window's radix ($ff).
            var parsed = new ParsedExpression((Microsoft.VisualStudio.Debugger.Interop.enum_PARSEFLAGS)flags, 10, aExpression);
            // The new instance keeps its own tokenizer, locals and flags, so this instance's parse
            // state is untouched.
            Microsoft.VisualStudio.Debugger.Interop.IDebugProperty2 value;
            // EvaluateSync never fails: a parse or evaluation error comes back as a value wrapping
            // the exception, and AssignValue then tries to convert that value's text.
            parsed.EvaluateSync(flags, aTimeout, SymbolProvider, Address, Binder, "string", out value);
            hr = AssignValue(aTarget, value as PropertyBase);
        } else
            hr = 0;
        return hr;
    }

    internal static Microsoft.VisualStudio.Debugger.Interop.Constants ToConstants(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_MODIFIERS aModifiers, Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_KIND aKind) {
        // Translates modifier and kind flags into attribute bits. Example: a public static method
        // gives AttribPublic | AttribStatic | AttribMethod.
        uint modifiers = (uint)aModifiers;
        uint kind = (uint)aKind;
        ulong attributes = 0;
        if ((modifiers & ModPublic) != 0)
            attributes |= AttribPublic;
        if ((modifiers & ModPrivate) != 0)
            attributes |= AttribPrivate;
        if ((modifiers & ModProtected) != 0)
            attributes |= AttribProtected;
        if ((modifiers & ModFinal) != 0)
            attributes |= AttribFinal;
        // ModConstant sets both AttribReadOnly and AttribConstant.
        if ((modifiers & ModConstant) != 0)
            attributes |= AttribReadOnly;
        if ((kind & KindGlobal) != 0)
            attributes |= AttribGlobal;
        if ((modifiers & ModStatic) != 0)
            attributes |= AttribStatic;
        if ((modifiers & ModVirtual) != 0)
            attributes |= AttribVirtual;
        if ((modifiers & ModConstant) != 0)
            attributes |= AttribConstant;
        if ((modifiers & ModSynchronized) != 0)
            attributes |= AttribSynchronized;
        if ((modifiers & ModVolatile) != 0)
            attributes |= AttribVolatile;
        if ((kind & KindMethod) != 0)
            attributes |= AttribMethod;
        if ((kind & KindProperty) != 0)
            attributes |= AttribProperty;
        // The class attribute is withheld when the this bit is also set.
        if ((kind & KindClass) != 0 && (kind & KindThis) == 0)
            attributes |= AttribClass;
        if ((kind & KindInterface) != 0)
            attributes |= AttribInterface;
        if ((kind & KindInnerClass) != 0)
            attributes |= AttribInnerClass;
        if ((kind & KindSymbol) != 0)
            attributes |= AttribData;
        return (Microsoft.VisualStudio.Debugger.Interop.Constants)attributes;
    }

    internal static void FromConstants(Microsoft.VisualStudio.Debugger.Interop.Constants aConstants, out Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_MODIFIERS aModifiers, out Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_KIND aKind) {
        // Reverse translation. It is not exact: ReadOnly or Constant give ModConstant, Class and
        // BaseClass both give KindClass, and Data gives the multi-bit KindDataMember mask.
        ulong attributes = (ulong)aConstants;
        uint modifiers = 0;
        uint kind = 0;
        if ((attributes & AttribPublic) != 0)
            modifiers |= ModPublic;
        if ((attributes & AttribPrivate) != 0)
            modifiers |= ModPrivate;
        if ((attributes & AttribProtected) != 0)
            modifiers |= ModProtected;
        if ((attributes & AttribFinal) != 0)
            modifiers |= ModFinal;
        if ((attributes & AttribGlobal) != 0)
            kind |= KindGlobal;
        if ((attributes & AttribStatic) != 0)
            modifiers |= ModStatic;
        if ((attributes & AttribVirtual) != 0)
            modifiers |= ModVirtual;
        // Either constant-like attribute yields the one constant modifier.
        if ((attributes & AttribConstant) != 0 || (attributes & AttribReadOnly) != 0)
            modifiers |= ModConstant;
        if ((attributes & AttribSynchronized) != 0)
            modifiers |= ModSynchronized;
        if ((attributes & AttribData) != 0)
            kind |= KindDataMember;
        if ((attributes & AttribMethod) != 0)
            kind |= KindMethod;
        if ((attributes & AttribProperty) != 0)
            kind |= KindProperty;
        // Only these attributes set kind bits; Global sets KindGlobal above.
        if ((attributes & AttribClass) != 0)
            kind |= KindClass;
        if ((attributes & AttribBaseClass) != 0)
            kind |= KindClass;
        if ((attributes & AttribInterface) != 0)
            kind |= KindInterface;
        if ((attributes & AttribInnerClass) != 0)
            kind |= KindInnerClass;
        aModifiers = (Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_MODIFIERS)modifiers;
        aKind = (Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_KIND)kind;
    }

    internal string FormatValue(object aValue) {
        // Renders a .NET value as Pascal-style text: nil, true and false, numbers in the current
        // radix, #n char codes, quoted strings. Floats and decimals use the invariant culture.
        if (aValue == null)
            return "nil";
        // The case is chosen by the value's runtime TypeCode, so a boxed Int16 and a boxed Int32
        // share a branch but keep their own widths.
        switch (System.Type.GetTypeCode(aValue.GetType())) {
            case System.TypeCode.Boolean:
                return (bool)aValue ? "true" : "false";

            case System.TypeCode.SByte:
            case System.TypeCode.Int16:
            case System.TypeCode.Int32:
            case System.TypeCode.Int64:
                long signedValue = System.Convert.ToInt64(aValue);
                // In hex and binary a negative value shows the bits of its own size: -1 as an
                // Integer is $ffffffff.
                ulong bits = unchecked((ulong)signedValue) & (ulong.MaxValue >> (64 - 8 * System.Runtime.InteropServices.Marshal.SizeOf(aValue)));
                // Example: -1 as Integer with Radix 16 gives $ffffffff, and as SmallInt gives
                // $ffff.
                if (Radix == 16)
                    return "$" + bits.ToString("x");
                if (Radix == 2)
                    return "%" + System.Convert.ToString(unchecked((long)bits), 2);
                return signedValue.ToString();

            case System.TypeCode.Byte:
            case System.TypeCode.UInt16:
            case System.TypeCode.UInt32:
            case System.TypeCode.UInt64:
                // Unsigned values print their own value. Example: 255 gives $ff in hex and
                // %11111111 in binary.
                ulong unsignedValue = System.Convert.ToUInt64(aValue);
                if (Radix == 16)
                    return "$" + unsignedValue.ToString("x");
                if (Radix == 2)
                    return "%" + System.Convert.ToString((long)unsignedValue, 2);
                return unsignedValue.ToString();

            case System.TypeCode.Char:
                // Example: 'A' gives 'A', a tab gives #9, and a character above 128 such as é
                // gives #233.
                char ch = (char)aValue;
                // Control characters, characters above 128 and the quote are shown as codes: a tab
                // becomes #9, a quote #39 (as in a String).
                if (ch < ' ' || ch > 128 || ch == '\'')
                    return "#" + ((int)ch).ToString();
                return "'" + aValue + "'";

            // Dates are shown in quotes in the current culture's default format.
            case System.TypeCode.DateTime:
                return "'" + aValue.ToString() + "'";

            // Decimal, Double and Single use the invariant culture, so the separator is always a
            // dot.
            case System.TypeCode.Decimal:
                return ((decimal)aValue).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

            case System.TypeCode.Double:
                return ((double)aValue).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

            case System.TypeCode.Single:
                return ((float)aValue).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

            // Printable runs are quoted, and control characters leave the quotes as #n. Examples:
            // "a<tab>b" gives 'a'#9'b', "It's" gives 'It''s', and a lone quote gives #39.
            case System.TypeCode.String:
                string text = (string)aValue;
                if (text.Length == 0)
                    return "''";
                // inQuotes records whether an opening quote is still open, so a quote inside a run
                // is doubled and one outside a run becomes #39.
                var builder = new System.Text.StringBuilder();
                bool inQuotes = false;
                for (int index = 0; index < text.Length; index++) {
                    char current = text[index];
                    // The quote is handled before the printable branch, so it never opens a run by
                    // itself.
                    if (current == '\'') {
                        if (inQuotes)
                            builder.Append("''");
                        else
                            builder.Append("#39");
                    } else if (current < ' ') {
                        // A control character closes any open run first.
                        if (inQuotes)
                            builder.Append('\'');
                        inQuotes = false;
                        builder.Append("#" + ((int)current).ToString());
                    } else {
                        if (!inQuotes)
                            builder.Append("'");
                        inQuotes = true;
                        builder.Append(current);
                    }
                }
                if (inQuotes)
                    builder.Append('\'');
                return builder.ToString();

            // Other types: placeholders use their own text, debug fields show the complex-value
            // text in braces, and everything else shows the unknown-value text in braces.
            default:
                if (aValue is DebugPlaceholder)
                    return aValue.ToString();
                if (aValue is Microsoft.VisualStudio.Debugger.Interop.IDebugField)
                    return "{" + BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEComplexValue + "}";
                return "{" + BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEUnknownValue + "}";
        }
    }

    /// <summary>
    /// One overload under consideration in SelectOverload. It caches the declared parameters and
    /// the generic pairs used to resolve their types, and checks whether the arguments are
    /// assignable.
    /// </summary>
    private class MethodCandidate {
        private Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField method;
        private Microsoft.VisualStudio.Debugger.Interop.IDebugField[] parameters;
        private Microsoft.VisualStudio.Debugger.Interop.IDebugField[] genericArgs;
        private ParsedExpression owner;

        public Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField MethodField {
            get { return method; }
        }

        /// <summary>
        /// Parameters are read once here; a missing enumerator or a short read leaves zero
        /// parameters, so such a candidate matches only a call with no arguments.
        /// </summary>
        public MethodCandidate(ParsedExpression aOwner, Microsoft.VisualStudio.Debugger.Interop.IDebugMethodField aMethod, Microsoft.VisualStudio.Debugger.Interop.IDebugField[] aGenericArgs) {
            genericArgs = aGenericArgs;
            owner = aOwner;
            method = aMethod;
            Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFields paramFields;
            method.EnumParameters(out paramFields);
            if (paramFields != null) {
                uint count;
                paramFields.GetCount(out count);
                parameters = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[count];
                if (count != 0) {
                    paramFields.Next(count, parameters, ref count);
                    // A partial read is discarded entirely.
                    if (count != parameters.Length) {
                        parameters = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[0];
                        return;
                    }
                }
            } else
                parameters = new Microsoft.VisualStudio.Debugger.Interop.IDebugField[0];
        }

        /// <summary>
        /// Compared with the argument count before any type checks.
        /// </summary>
        public int ParameterCount {
            get { return parameters.Length; }
        }

        /// <summary>
        /// The parameter's declared type as the symbol provider reports it, without generic
        /// substitution.
        /// </summary>
        public Microsoft.VisualStudio.Debugger.Interop.IDebugField GetParameterType(int aIndex) {
            Microsoft.VisualStudio.Debugger.Interop.IDebugField type;
            parameters[aIndex].GetType(out type);
            return type;
        }

        public bool IsParameterCompatible(int aIndex, Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aArgumentType) {
            // Both sides are reduced to class fields; either failing gives false.
            Microsoft.VisualStudio.Debugger.Interop.IDebugClassField parameterType = owner.GetClassField(GetParameterType(aIndex));
            if (parameterType == null || aArgumentType == null)
                return false;
            return IsAssignable(parameterType, aArgumentType);
        }

        /// <summary>
        /// Types are compared by symbol name only, so same-named types are treated as one.
        /// </summary>
        private bool SameName(Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aFirst, Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aSecond) {
            if (aFirst == null || aSecond == null)
                return false;
            BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO firstInfo;
            ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aFirst).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out firstInfo);
            BranoMex.Prirara.VisualStudio.ExpressionEvaluator.HACK_FIELD_INFO secondInfo;
            ((BranoMex.Prirara.VisualStudio.ExpressionEvaluator.IHACKDebugField)aSecond).GetInfo(Microsoft.VisualStudio.Debugger.Interop.enum_FIELD_INFO_FIELDS.FIF_NAME, out secondInfo);
            return firstInfo.bstrName == secondInfo.bstrName;
        }

        private bool IsAssignable(Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aTarget, Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aSource) {
            // Accepts an argument when any rule applies. Any integer fits any integer parameter
            // and any numeric fits a real one. Arrays match by rank and element type, and any
            // array fits System.Array. Char or String fit String, and enums must share a name. An
            // interface fits Object; anything else needs inheritance.
            if (aTarget == null || aSource == null)
                return false;
            bool targetIsArray, targetIsInterface, sourceIsArray, sourceIsInterface;
            int targetCode = ClassifyType(aTarget, out targetIsArray, out targetIsInterface);
            int sourceCode = ClassifyType(aSource, out sourceIsArray, out sourceIsInterface);
            // Width is not checked: an Int64 argument fits a Byte parameter.
            if (EvaluatorUtils.IsIntegerType(targetCode) && EvaluatorUtils.IsIntegerType(sourceCode))
                return true;
            if (EvaluatorUtils.IsRealType(targetCode) && EvaluatorUtils.IsNumericType(sourceCode))
                return true;
            if (targetIsArray && sourceIsArray && ArraysCompatible(aTarget as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField, aSource as Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField))
                return true;
            if (targetCode == TypeArray && sourceIsArray)
                return true;
            if (targetCode == TypeChar && sourceCode == TypeChar)
                return true;
            if (targetCode == TypeString && sourceCode == TypeChar)
                return true;
            if (targetCode == TypeString && sourceCode == TypeString)
                return true;
            if (targetCode == TypeEnum && sourceCode == TypeEnum && SameName(aTarget, aSource))
                return true;
            // An interface-typed argument can go to an Object parameter, since every
            // implementation is an object.
            if (targetCode == TypeObject && sourceIsInterface)
                return true;
            // The last rule walks the argument's class chain.
            return InheritsOrImplements(aTarget, aSource);
        }

        private bool InheritsOrImplements(Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aTarget, Microsoft.VisualStudio.Debugger.Interop.IDebugClassField aType) {
            // Walks aType and its bases. At each level a class of the same name matches, and for
            // an interface target each implemented interface of the same name matches, searched
            // recursively.
            Microsoft.VisualStudio.Debugger.Interop.IDebugContainerField current = aType;
            Microsoft.VisualStudio.Debugger.Interop.IDebugField[] interfaces = null;
            while (current != null) {
                // Interfaces are only examined when the target itself is an interface.
                if (owner.IsInterface(aTarget)) {
                    interfaces = owner.GetInterfaces(current, genericArgs);
                    for (int index = 0; index < (interfaces == null ? 0 : interfaces.Length); index++) {
                        if (SameName(interfaces[index] as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField, aTarget))
                            return true;
                        if (InheritsOrImplements(aTarget, interfaces[index] as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField))
                            return true;
                    }
                }
                // The check on the level itself follows its interfaces, so a class named like the
                // target matches directly.
                if (SameName(current as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField, aTarget))
                    return true;
                current = owner.GetBaseClass(current, genericArgs) as Microsoft.VisualStudio.Debugger.Interop.IDebugClassField;
                genericArgs = owner.GetGenericArguments(current);
            }
            return false;
        }

        private bool ArraysCompatible(Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField aFirst, Microsoft.VisualStudio.Debugger.Interop.IDebugArrayField aSecond) {
            // Arrays match when their ranks are equal and the element classes pass IsAssignable,
            // so Integer[] fits Int64[] under the integer rule.
            if (aFirst == null || aSecond == null)
                return false;
            uint firstRank;
            aFirst.GetRank(out firstRank);
            uint secondRank;
            aSecond.GetRank(out secondRank);
            if (firstRank != secondRank)
                return false;
            Microsoft.VisualStudio.Debugger.Interop.IDebugField firstElement;
            aFirst.GetElementType(out firstElement);
            Microsoft.VisualStudio.Debugger.Interop.IDebugField secondElement;
            aSecond.GetElementType(out secondElement);
            return IsAssignable(owner.GetClassField(firstElement), owner.GetClassField(secondElement));
        }
    }
}
