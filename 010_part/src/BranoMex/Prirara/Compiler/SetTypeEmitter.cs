/*
 * Builds the storage and members of a compiler-generated set type. It first resolves the declared
 * range, constant or base type and works out the highest element. From that it derives how many
 * 64-bit words hold one bit per element, and adds one private UInt64 field per word plus a "@Set"
 * constant holding the word count. Then it synthesizes node-tree bodies for a constructor,
 * ToArray, Set, SetRange, Clear, op_In, GetHashCode, equality, set-algebra and subset operators,
 * in that order. Later methods find earlier ones by upper-case name (SET, OP_EQUALITY,
 * OP_MULTIPLY), so the build order is required.
 */
namespace BranoMex.Prirara.Compiler
{
    using System;
    using CoreModel;
    using FrontEnd;
    using Metadata;
    using TypeSymbol = CoreModel.TypeReference;
    using ConstantNode = CodeModel.ConstantInitializer;
    using ElementBase2 = CodeModel.ElementBase2;
    using Visibility = CoreModel.AccessLevel;
    using BinaryOperator = CoreModel.OperatorKind;
    using UnaryOperator = CoreModel.OperatorKind;
    using SymbolDefinition = CodeModel.SymbolDefinition;
    using MemberScope = CoreModel.TypeFindMethodsMask;
    using ConstantInfo = CoreModel.ConstantSymbol;
    using Annotation = CoreModel.SourceLocation;

    /// <summary>
    /// Holds only the static BuildSetType; the private constructor below keeps it from being
    /// instantiated.
    /// </summary>
    internal class SetTypeEmitter
    {
        private SetTypeEmitter()
        {
        }

        /// <summary>
        /// Returns false when an error stops the build, or when there is nothing to size. Returns
        /// true when the set was already started or the members were added. Some errors only set
        /// HasFatalError and let the build go on, so a true result can still come with errors
        /// recorded on aOwner.
        /// </summary>
        public static bool BuildSetType(CompilerProject aOwner, OrdinalTypeElement aSet)
        {
            // Completion is raised to 1 before any resolution starts. A second call for the same
            // set, including one reached while this call is still resolving expressions or types,
            // returns true at once and does not add the members twice.
            if (aSet.Completion >= 1)
            {
                return true;
            }

            // Scope used to resolve Min, Max and forward type names; it is derived again further
            // down to bind calls inside the generated constructor.
            ScopeContext lScope = ScopeContext.Resolve(aSet.Parent as Session, (TypeSymbol)aSet, null);
            ExpressionNode lValue;
            TypeSymbol lType;
            aSet.Completion = 1;
            // The set becomes a helper value type deriving from FValueTypeDef before any member is
            // added to it.
            aOwner.AddCompilerGeneratedAttribute(aSet);
            aSet.Ancestor = aOwner.FValueTypeDef;
            aSet.IsValueType = true;
            aSet.ReferenceComments = true;
            aSet.IsHelper = true;
            // A containing type with nonzero ExtraFlags is reported as a fatal error, but the
            // build continues so later problems are reported too.
            if ((aSet.NestedIn != null) && (aSet.NestedIn.ExtraFlags != 0))
            {
                aOwner.ReportError(aSet, OpCode.NestedTypeNotAllowed, "");
                aOwner.HasFatalError = true;
            }
            // Min and Max carry three declaration shapes: a Min..Max range, a single constant in
            // Min, or a type reference in Min. Each expression is resolved in place through the
            // ref argument and written back before it is inspected.
            if (aSet.Min != null)
            {
                lValue = aSet.Min;
                if (!ValueResolver.ResolveValueRef(aOwner, lScope, ref lValue))
                {
                    aOwner.HasFatalError = true;
                    return false;
                }
                aSet.Min = lValue;
                if (aSet.Max != null)
                {
                    lValue = aSet.Max;
                    if (!ValueResolver.ResolveValueRef(aOwner, lScope, ref lValue))
                    {
                        aOwner.HasFatalError = true;
                        return false;
                    }
                    aSet.Max = lValue;
                    // Max is checked before Min, so when both are non-constant only Max gets the
                    // ConstantExpected error.
                    if (aSet.Max.ValueKind != ValueKind.Constant)
                    {
                        aOwner.ReportError(aSet.Max, OpCode.ConstantExpected, "");
                        aOwner.HasFatalError = true;
                        return false;
                    }
                    if (aSet.Min.ValueKind != ValueKind.Constant)
                    {
                        aOwner.ReportError(aSet.Min, OpCode.ConstantExpected, "");
                        aOwner.HasFatalError = true;
                        return false;
                    }
                    // A range must start at the integral constant 0. Bound becomes Max, so 0..99
                    // gives Bound 99 with Int32 elements, while 1..10 is rejected with
                    // InvalidSetRange.
                    if (!((ConstantNode)aSet.Min).Value.IsIntegral || (((ConstantNode)aSet.Min).Value.IntValue != 0))
                    {
                        aOwner.ReportError(aSet.Min, OpCode.InvalidSetRange, "");
                        aOwner.HasFatalError = true;
                        return false;
                    }
                    aSet.Bound = ((ConstantNode)aSet.Max).Value.IntValue;
                    aSet.ElementType = aOwner.FInt32TypeDef;
                }
                else if (aSet.Min.ValueKind == ValueKind.Constant)
                {
                    // A single integral constant is taken as the highest element, e.g. 31 gives
                    // Bound 31; a non-integral constant fails with OrdinalTypeRequired.
                    if (((ConstantNode)aSet.Min).Value.IsIntegral)
                    {
                        aSet.Bound = ((ConstantNode)aSet.Min).Value.IntValue;
                        aSet.ElementType = aOwner.FInt32TypeDef;
                    }
                    else
                    {
                        aOwner.ReportError(aSet.Min, OpCode.OrdinalTypeRequired, "");
                        aOwner.HasFatalError = true;
                        return false;
                    }
                }
                else if (aSet.Min.ValueKind == ValueKind.TypeReference)
                {
                    // For a type reference the element type is the resolved expression's Type. A
                    // ClassSymbol set type is additionally passed through
                    // GenericBinder.SanitizeSetType.
                    aSet.ElementType = ((LocalVariableExpression)aSet.Min).Type;
                    if (aSet.SetType is ClassSymbol)
                    {
                        GenericBinder.SanitizeSetType(aOwner, lScope, (ClassSymbol)aSet.SetType);
                    }
                }
                else
                {
                    aOwner.ReportError(aSet.Min, OpCode.InvalidSetBase, "");
                    aOwner.HasFatalError = true;
                    return false;
                }
            }
            // The element type, named (set of T) or read from Min in the interface section, can still
            // be a forward name.
            if (aSet.SetType is ForwardTypeSymbol)
            {
                // On failure UnknownType is reported with the forward name's text, and ElementType
                // is cleared so no half-resolved type remains on the set.
                lType = aOwner.ResolveTypeReference(lScope, (ForwardTypeSymbol)aSet.SetType);
                if (lType == null)
                {
                    aOwner.ReportError((ForwardTypeSymbol)aSet.SetType, OpCode.UnknownType, ((ForwardTypeSymbol)aSet.SetType).AsString);
                    aOwner.HasFatalError = true;
                    aSet.ElementType = null;
                    return false;
                }
                aSet.ElementType = lType;
                // As in the type-reference branch, a resolved ClassSymbol set type goes through
                // SanitizeSetType.
                if (aSet.SetType is ClassSymbol)
                {
                    GenericBinder.SanitizeSetType(aOwner, lScope, (ClassSymbol)aSet.SetType);
                }
            }
            // With no entries and no set type there is nothing to size. This returns false without
            // reporting an error of its own.
            if ((aSet.EntryCount == 0) && (aSet.SetType == null))
            {
                return false;
            }
            // lNext is the value given to the next entry that has no explicit value. For entries
            // A, B = 5, C, the loop gives A 0, resolves B to 5 and moves lNext to 6, then gives C
            // 6.
            int lNext = 0;
            EntryView lEntry;
            for (int i = 0; i < aSet.EntryCount; i++)
            {
                lEntry = aSet.GetEntry(i);
                // Entries whose Children already carry a positive TypeCode are left alone and do
                // not move lNext.
                if ((lEntry.Children == null) || (lEntry.Children.TypeCode <= 0))
                {
                    if (lEntry.Attributes == null)
                    {
                        lEntry.Children.Type = aOwner.FInt32TypeDef;
                        lEntry.Children.IntValue = lNext;
                        lEntry.Sig = aOwner.FInt32TypeDef;
                        lNext++;
                    }
                    else if (MemberBuilder.ResolveVariableType(aOwner, lScope, aSet, lEntry, null))
                    {
                        // An explicit value must resolve to an integer type code; otherwise
                        // TypeMismatch is added with the display name and "integer" joined by '|'.
                        if ((lEntry.Children == null) || !TypeUtils.IsIntegerTypeCode(lEntry.Children.TypeCode))
                        {
                            aOwner.AddDiagnostic(lEntry, ErrorCode.TypeMismatch, TypeUtils.GetDisplayTypeName(lEntry.Children.Type) + "|integer");
                            aOwner.HasFatalError = true;
                        }
                        else
                        {
                            // Numbering continues one past the explicit value, as in the A, B = 5,
                            // C trace.
                            lNext = (lEntry.Children.IntValue + 1);
                        }
                    }
                    else
                    {
                        aOwner.HasFatalError = true;
                    }
                }
            }
            // lCount ends as the highest element value; one is added later to turn it into a bit
            // count.
            int lCount = 0;
            if (aSet.SetType != null)
            {
                // A Bound from a range or constant takes priority over the set type's code.
                // Exceeding 1048576 is reported as fatal, but sizing still goes on with that
                // count.
                if (aSet.Bound > 0)
                {
                    lCount = aSet.Bound;
                    if (lCount > 1048576)
                    {
                        aOwner.ReportError(aSet, OpCode.SetTooLarge, "");
                        aOwner.HasFatalError = true;
                    }
                }
                else if (aSet.SetType.Code == 203)
                {
                    // For type code 203 the type's Low must not be negative and its High must not
                    // exceed 1048576. High becomes the count, and each constant of that type is
                    // copied onto the set as a public Int32 entry, keeping its names and value and
                    // taking the set's comments.
                    if (aSet.SetType.Low < 0L)
                    {
                        aOwner.ReportError(aSet, OpCode.InvalidSetRange, "");
                        aOwner.HasFatalError = true;
                    }
                    if (aSet.SetType.High > 1048576L)
                    {
                        aOwner.ReportError(aSet, OpCode.SetTooLarge, "");
                        aOwner.HasFatalError = true;
                    }
                    lCount = (int)aSet.SetType.High;
                    ConstantInfo[] lConsts = aSet.SetType.GetConsts(MemberScope.All);
                    for (int j = 0; j < ((lConsts == null) ? 0 : lConsts.Length); j++)
                    {
                        lEntry = aSet.AddEntry();
                        lEntry.Comments.Assign(aSet.Comments);
                        lEntry.SetName(lConsts[j].Name, lConsts[j].UpperName);
                        lEntry.Children.CopyFrom(lConsts[j].Value);
                        lEntry.Sig = aOwner.FInt32TypeDef;
                        lEntry.Visibility = MemberVisibility.Public;
                    }
                }
                else
                {
                    // Other type codes map to a fixed highest element: 4 gives 255, and 2 or 6
                    // give 65535. Codes 8 and 10 fail with SetTooLarge, 3, 5, 7 and 9 with
                    // InvalidSetRange, and any other with OrdinalTypeRequired. These four failures
                    // return false without setting HasFatalError.
                    switch (aSet.SetType.Code)
                    {
                        case 4:
                            lCount = 255;
                            break;

                        case 2:
                        case 6:
                            lCount = 65535;
                            break;

                        case 8:
                        case 10:
                            aOwner.ReportError(aSet, OpCode.SetTooLarge, "");
                            return false;

                        case 3:
                        case 5:
                        case 7:
                        case 9:
                            aOwner.ReportError(aSet, OpCode.InvalidSetRange, "");
                            return false;

                        default:
                            aOwner.ReportError(aSet, OpCode.OrdinalTypeRequired, "");
                            return false;
                    }
                }
            }
            else
            {
                // Without a set type, the count is the largest integer-typed entry value. The
                // first entry seeds lCount, and later entries replace it when their UIntValue is
                // larger; values 3, 10 and 7 give 10. Negative values are reported but still take
                // part.
                lEntry = aSet.GetEntry(0);
                if ((lEntry != null) && (lEntry.Children != null) && TypeUtils.IsIntegerTypeCode(lEntry.Children.TypeCode))
                {
                    if (lEntry.Children.IntValue < 0)
                    {
                        aOwner.ReportError(lEntry, OpCode.InvalidSetRange, "");
                        aOwner.HasFatalError = true;
                    }
                    lCount = lEntry.Children.IntValue;
                }
                for (int k = 1; k < aSet.EntryCount; k++)
                {
                    lEntry = aSet.GetEntry(k);
                    if ((lEntry != null) && (lEntry.Children != null) && TypeUtils.IsIntegerTypeCode(lEntry.Children.TypeCode))
                    {
                        if (lEntry.Children.IntValue < 0)
                        {
                            aOwner.ReportError(lEntry, OpCode.InvalidSetRange, "");
                            aOwner.HasFatalError = true;
                        }
                        if (lEntry.Children.UIntValue > lCount)
                        {
                            lCount = lEntry.Children.IntValue;
                        }
                    }
                }
                // Here an over-limit count returns false at once, unlike the Bound path above,
                // which only records the error.
                if (lCount > 1048576)
                {
                    aOwner.ReportError(aSet, OpCode.SetTooLarge, "");
                    return false;
                }
            }
            // Element 0 takes a bit, so the bit count is the highest value plus one. Highest 99
            // gives 100 bits, i.e. 1 full word plus 1 partial word, 2 words. Highest 63 gives
            // exactly 1 word. Highest 1048576 gives 16384 full words plus 1 partial word, 16385.
            lCount = lCount + 1;
            int lFullWords = lCount / 64;
            int lPartialWord = (((lCount % 64) == 0) ? 0 : 1);
            int lWords = lFullWords + lPartialWord;
            // Keeps at least one word when the count is 0 after the increment, for example when
            // the only entry value was -1.
            if (lWords == 0)
            {
                lWords = lWords + 1;
            }
            // One static, final, private UInt64 field per word, named by its index in upper-case
            // hexadecimal padded to four digits: 0 becomes "0000" and 26 becomes "001A". Word i
            // holds elements 64*i through 64*i+63, which is the split that Set, Clear and op_In
            // compute below.
            for (int i = 0; i < lWords; i++)
            {
                ItemRecord lField = aSet.AddField();
                lField.Static = true;
                lField.Final = true;
                lField.Visibility = MemberVisibility.Private;
                string lName = i.ToString("X");
                while (lName.Length < 4)
                {
                    lName = "0" + lName;
                }
                lField.SetName(lName, lName);
                lField.Sig = aOwner.FUInt64TypeDef;
            }
            // The private constant "@Set" records the word count on the type, and USize is set to
            // the same number.
            lEntry = aSet.AddEntry();
            lEntry.Visibility = MemberVisibility.Private;
            lEntry.Static = true;
            lEntry.Final = true;
            lEntry.SetName("@Set", "@SET");
            lEntry.Sig = aOwner.FInt32TypeDef;
            lEntry.Children.Type = aOwner.FInt32TypeDef;
            lEntry.Children.IntValue = lWords;
            aSet.USize = lWords;

            // These node variables are shared by all the method builders below and are reassigned
            // before each use. lMembers collects the results of property lookups.
            MethodDefinition lMethod;
            SymbolDefinition lParam;
            AttributeSpec lLocal;
            BlockNode2 lBody;
            AssignNode lAssign;
            ExprNodeF lCase;
            CaseBranch lBranch;
            ArgumentSlot lArg;
            ExpressionNode lLeft;
            ExpressionNode lRight;
            ExpressionNode lOther;
            BinaryNode lShift;
            BinaryNode lMask;
            BinaryNode lIndex;
            BinaryNode lTest;
            UnaryNode lUnary;
            ConstantNode lConstant;
            ConditionalExpression lChoice;
            ParamRefNode lFieldRef;
            CallNode lCall;
            CallNode lOuterCall;
            MemberList lMembers = new MemberList();

            // The constructor takes a UInt64 array aData. It validates the array and then copies
            // each element into the matching word field.
            lMethod = CompilerProject.AddMethod(aSet, ".ctor", ".CTOR", MethodKind2.Constructor, false, Visibility.Public);
            CompilerProject.AddParameter(lMethod, "aData", "ADATA", aOwner.FUInt64TypeDef.GetAsSimpleArray(), ParameterMode.Positional);
            lMethod.Body = new ScopeBlock2((ElementBase2)null);
            lBody = (BlockNode2)lMethod.Body;
            ScopeContext lMethodScope = lScope.Derive((TypeSymbol)aSet, (DisplayContext)lMethod);
            ExprNodeC lCheck = new ExprNodeC(lMethod.Body);
            lBody.Add(lCheck);
            // The guard reads as "aData not Assigned ? true : aData.Length != lWords", so Length
            // is only evaluated on an assigned array. A 2-word set given a 3-element array raises
            // the exception.
            ConditionalExpression lEither = new ConditionalExpression();
            lCheck.Condition = lEither;
            UnaryNode lAssigned = new UnaryNode();
            BinaryNode lLengthCheck = new BinaryNode();
            UnaryNode lNotAssigned = new UnaryNode();
            lEither.Condition = lNotAssigned;
            lEither.TrueValue = aOwner.CreateBooleanConstant(null, true);
            lEither.FalseValue = lLengthCheck;
            lEither.ResultType = aOwner.FBooleanTypeDef;
            lAssigned.Type = aOwner.FBooleanTypeDef;
            lAssigned.Operator = UnaryOperator.Assigned;
            lAssigned.Operand = new ArgumentLoad();
            lNotAssigned.Type = aOwner.FBooleanTypeDef;
            lNotAssigned.Operator = UnaryOperator.Not;
            lNotAssigned.Operand = lAssigned;
            lLengthCheck.Type = aOwner.FBooleanTypeDef;
            lConstant = new ConstantNode();
            lLengthCheck.Right = lConstant;
            lConstant.Value = new ConstantValue(aOwner.FInt32TypeDef);
            lConstant.Value.IntValue = lWords;
            CallNode lLength = new CallNode();
            lLengthCheck.Left = lLength;
            lLengthCheck.Operator = BinaryOperator.NotEqual;
            lLength.Self = new ArgumentLoad();
            lMembers.Clear();
            // The array Length property is looked up by the name "LENGTH" on FTArrayTypeDef, and
            // the first match supplies both the called method and the value type.
            aOwner.FTArrayTypeDef.GetProperties(MemberScope.All, "LENGTH", false, lMembers);
            lLength.Method = lMembers.Get(0);
            lLength.ValueType = lMembers.Get(0).ReturnType.Sig;
            // lRaise throws an ArgumentOutOfRangeException whose constructor call is bound in the
            // method scope. The same node is reused as the else branch of the case statements in
            // Set, Clear and op_In, so an element whose word index has no branch raises it too.
            ExprNodeD lRaise = new ExprNodeD(lCheck);
            lCheck.ThenStatement = lRaise;
            CallNode lCreate = new CallNode();
            lRaise.Exception = lCreate;
            lCreate.Self = new LocalVariableExpression((Annotation)null, aOwner.Resolver.FindType("SYSTEM.ARGUMENTOUTOFRANGEEXCEPTION"));
            lCreate.Kind = CallKind.Constructor;
            CallBinder.Bind(aOwner, lMethodScope, lCreate);
            // Word i receives aData[i]. NullExpression is the instance used here and in Set and
            // Clear for the set's own fields.
            for (int i = 0; i < lWords; i++)
            {
                lAssign = new AssignNode(lMethod.Body);
                lBody.Add(lAssign);
                lFieldRef = new ParamRefNode();
                lAssign.Target = lFieldRef;
                lFieldRef.Instance = new NullExpression();
                lFieldRef.Field = aSet.GetField(i);
                ArgumentsNode lItem = new ArgumentsNode();
                lAssign.Source = lItem;
                lItem.Array = new ArgumentLoad();
                lItem.Add(new ConstantNode(aOwner.FInt32TypeDef, i));
            }

            // ToArray is the reverse of the constructor. It creates a UInt64 array of lWords
            // elements in the DefaultValueNode target, then copies field j into element j of that
            // same target.
            lMethod = CompilerProject.AddMethod(aSet, "ToArray", "TOARRAY", MethodKind2.Method, false, Visibility.Public);
            lMethod.Signature.ReturnType = aOwner.FUInt64TypeDef.GetAsSimpleArray();
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            ArrayAccessNode lNewArray = new ArrayAccessNode();
            lAssign.Source = lNewArray;
            lNewArray.ResultType = lMethod.Signature.ReturnType;
            lConstant = new ConstantNode();
            lNewArray.Dimensions.Add().Expression = lConstant;
            lConstant.Value = new ConstantValue(aOwner.FInt32TypeDef);
            lConstant.Value.IntValue = lWords;
            lAssign.Target = new DefaultValueNode();
            for (int j = 0; j < lWords; j++)
            {
                lAssign = new AssignNode(lMethod.Body);
                lBody.Add(lAssign);
                lFieldRef = new ParamRefNode();
                lAssign.Source = lFieldRef;
                lFieldRef.Instance = new NullExpression();
                lFieldRef.Field = aSet.GetField(j);
                ArgumentsNode lResultItem = new ArgumentsNode();
                lAssign.Target = lResultItem;
                lResultItem.Array = new DefaultValueNode();
                lResultItem.Add(new ConstantNode(aOwner.FInt32TypeDef, j));
            }

            // Set works in two steps. First it assigns the mask 1UL shifted left by (aElement &
            // 63) to a ConstantHandle target. Then it switches on aElement / 64 to pick the word.
            // For aElement 70 the mask is 1 << 6 = 64 and the word index is 1, so field "0001" is
            // ORed with 64.
            lMethod = CompilerProject.AddMethod(aSet, "Set", "SET", MethodKind2.Method, false, Visibility.Public);
            lParam = lMethod.Signature.AddParameter();
            lParam.Initialize("aElement", "aELEMENT");
            lParam.Type = aOwner.FInt32TypeDef;
            lLocal = new AttributeSpec();
            lMethod.Variables.Add(lLocal);
            lLocal.Define("el", "EL");
            lLocal.VariableType = aOwner.FUInt64TypeDef;
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lAssign.Target = new ConstantHandle();
            lShift = new BinaryNode();
            lMask = new BinaryNode();
            lAssign.Source = lShift;
            lShift.Right = lMask;
            lConstant = new ConstantNode();
            lShift.Left = lConstant;
            lShift.Type = aOwner.FUInt64TypeDef;
            lShift.Operator = BinaryOperator.ShiftLeft;
            lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
            lConstant.Value.ULongValue = 1UL;
            lMask.Type = aOwner.FUInt64TypeDef;
            lMask.Operator = BinaryOperator.And;
            lMask.Left = new ArgumentLoad();
            lConstant = new ConstantNode();
            lMask.Right = lConstant;
            lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
            // Masking with 63 keeps the shift count within the 0..63 bit positions of one word.
            lConstant.Value.IntValue = 63;
            lCase = new ExprNodeF(lMethod.Body);
            lBody.Add(lCase);
            lIndex = new BinaryNode();
            lCase.Selector = lIndex;
            lIndex.Type = aOwner.FUInt64TypeDef;
            lIndex.Left = new ArgumentLoad();
            lIndex.Operator = BinaryOperator.Div;
            lConstant = new ConstantNode();
            lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
            lConstant.Value.ULongValue = 64UL;
            lIndex.Right = lConstant;
            // An aElement whose word index is lWords or more matches no branch and falls to the
            // shared lRaise.
            lCase.ElseStatement = lRaise;
            // One case branch per word, labelled k. lTest.Left reuses the ParamRefNode that is the
            // assignment target, so each branch reads and writes the same field: field k = field k
            // | mask.
            for (int k = 0; k < lWords; k++)
            {
                lBranch = lCase.Add();
                lConstant = new ConstantNode();
                lConstant.Value = new ConstantValue(aOwner.FInt32TypeDef);
                lConstant.Value.IntValue = k;
                lBranch.Add().Value = lConstant;
                lAssign = new AssignNode((ElementBase2)lCase);
                lBranch.Body = lAssign;
                lFieldRef = new ParamRefNode();
                lAssign.Target = lFieldRef;
                lFieldRef.Instance = new NullExpression();
                lFieldRef.Field = aSet.GetField(k);
                lTest = new BinaryNode();
                lAssign.Source = lTest;
                lTest.Left = lAssign.Target;
                lTest.Type = aOwner.FUInt64TypeDef;
                lTest.Right = new ConstantHandle();
                lTest.Operator = BinaryOperator.Or;
            }

            // SetRange is marked Inline. Its body is a ConditionalNode whose Right is
            // ConstantHandle(0), whose Condition and Left are the two arguments, and whose
            // statement calls Set with lLoop.Right. Set is found by the name "SET", so it has to
            // be added before this point.
            lMethod = CompilerProject.AddMethod(aSet, "SetRange", "SETRANGE", MethodKind2.Method, false, Visibility.Public);
            CompilerProject.AddParameter(lMethod, "aLeft", "ALEFT", aOwner.FInt32TypeDef, ParameterMode.Positional);
            CompilerProject.AddParameter(lMethod, "aRight", "ARIGHT", aOwner.FInt32TypeDef, ParameterMode.Positional);
            lLocal = new AttributeSpec();
            lMethod.Variables.Add(lLocal);
            lLocal.Define("i", "I");
            lLocal.VariableType = aOwner.FInt32TypeDef;
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lMethod.Inline = true;
            ConditionalNode lLoop = new ConditionalNode(lMethod.Body);
            lBody.Add(lLoop);
            lLoop.Right = new ConstantHandle(0);
            lLoop.Condition = new ArgumentLoad(0);
            lLoop.Left = new ArgumentLoad(1);
            lAssign = new AssignNode((ElementBase2)lLoop);
            lLoop.Statement = lAssign;
            lCall = new CallNode();
            lAssign.Source = lCall;
            lCall.Kind = CallKind.Normal;
            lCall.Self = new NullExpression();
            lCall.Method = aSet.GetMethod("SET");
            lArg = lCall.Arguments.Add();
            lArg.Expression = lLoop.Right;

            // Clear mirrors Set with an inverted mask, ~(1UL << (aElement & 63)), ANDed into the
            // chosen word. aElement 70 clears only bit 6 of field "0001". Its case labels are
            // UInt64 constants, whereas Set uses Int32 labels.
            lMethod = CompilerProject.AddMethod(aSet, "Clear", "CLEAR", MethodKind2.Method, false, Visibility.Public);
            lParam = lMethod.Signature.AddParameter();
            lParam.Initialize("aElement", "AELEMENT");
            lParam.Type = aOwner.FInt32TypeDef;
            lLocal = new AttributeSpec();
            lMethod.Variables.Add(lLocal);
            lLocal.Define("el", "EL");
            lLocal.VariableType = aOwner.FUInt64TypeDef;
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lAssign.Target = new ConstantHandle();
            lShift = new BinaryNode();
            lMask = new BinaryNode();
            lShift.Right = lMask;
            lConstant = new ConstantNode();
            lShift.Left = lConstant;
            lShift.Type = aOwner.FUInt64TypeDef;
            lShift.Operator = BinaryOperator.ShiftLeft;
            lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
            lConstant.Value.ULongValue = 1UL;
            lUnary = new UnaryNode();
            lAssign.Source = lUnary;
            lUnary.Operand = lShift;
            lUnary.Operator = UnaryOperator.Not;
            lUnary.Type = aOwner.FUInt64TypeDef;
            lMask.Type = aOwner.FUInt64TypeDef;
            lMask.Operator = BinaryOperator.And;
            lMask.Left = new ArgumentLoad();
            lConstant = new ConstantNode();
            lMask.Right = lConstant;
            lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
            lConstant.Value.IntValue = 63;
            lCase = new ExprNodeF(lMethod.Body);
            lBody.Add(lCase);
            lIndex = new BinaryNode();
            lCase.Selector = lIndex;
            lIndex.Type = aOwner.FUInt64TypeDef;
            lIndex.Left = new ArgumentLoad();
            lIndex.Operator = BinaryOperator.Div;
            lConstant = new ConstantNode();
            lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
            lConstant.Value.IntValue = 64;
            lIndex.Right = lConstant;
            lCase.ElseStatement = lRaise;
            for (int l = 0; l < lWords; l++)
            {
                lBranch = lCase.Add();
                lConstant = new ConstantNode();
                lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
                lConstant.Value.IntValue = l;
                lBranch.Add().Value = lConstant;
                lAssign = new AssignNode((ElementBase2)lCase);
                lBranch.Body = lAssign;
                lFieldRef = new ParamRefNode();
                lAssign.Target = lFieldRef;
                lFieldRef.Instance = new NullExpression();
                lFieldRef.Field = aSet.GetField(l);
                lTest = new BinaryNode();
                lAssign.Source = lTest;
                lTest.Left = lAssign.Target;
                lTest.Type = aOwner.FUInt64TypeDef;
                lTest.Right = new ConstantHandle();
                lTest.Operator = BinaryOperator.And;
            }

            // op_In(aElement, aSource) builds the same shifted mask as Set into a ConstantHandle
            // target and switches on aElement / 64. The chosen word of aSource is ANDed with the
            // mask and compared NotEqual with a UInt64 constant, and that comparison is the
            // DefaultValueNode result.
            lMethod = CompilerProject.AddMethod(aSet, "op_In", "OP_IN", MethodKind2.Operator, true, Visibility.Public);
            lMethod.Virtual = true;
            lMethod.Signature.ReturnType = aOwner.FBooleanTypeDef;
            lParam = lMethod.Signature.AddParameter();
            lParam.Initialize("aElement", "AELEMENT");
            lParam.Type = aOwner.FInt32TypeDef;
            lParam = lMethod.Signature.AddParameter();
            lParam.Initialize("aSource", "ASOURCE");
            lParam.Type = aSet;
            lLocal = new AttributeSpec();
            lMethod.Variables.Add(lLocal);
            lLocal.Define("el", "EL");
            lLocal.VariableType = aOwner.FUInt64TypeDef;
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lAssign.Target = new ConstantHandle();
            lShift = new BinaryNode();
            lMask = new BinaryNode();
            lShift.Right = lMask;
            lConstant = new ConstantNode();
            lShift.Left = lConstant;
            lShift.Type = aOwner.FUInt64TypeDef;
            lShift.Operator = BinaryOperator.ShiftLeft;
            lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
            lConstant.Value.ULongValue = 1UL;
            lAssign.Source = lShift;
            lMask.Type = aOwner.FUInt64TypeDef;
            lMask.Operator = BinaryOperator.And;
            lMask.Left = new ArgumentLoad();
            lConstant = new ConstantNode();
            lMask.Right = lConstant;
            lConstant.Value = new ConstantValue(aOwner.UInt32Type);
            lConstant.Value.IntValue = 63;
            lCase = new ExprNodeF(lMethod.Body);
            lBody.Add(lCase);
            lIndex = new BinaryNode();
            lCase.Selector = lIndex;
            lIndex.Type = aOwner.FUInt64TypeDef;
            lIndex.Left = new ArgumentLoad();
            lIndex.Operator = BinaryOperator.Div;
            lConstant = new ConstantNode();
            lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
            lConstant.Value.ULongValue = 64UL;
            lIndex.Right = lConstant;
            lCase.ElseStatement = lRaise;
            // Unlike Set and Clear, the fields here are read through ArgumentLoad(1), the aSource
            // parameter, rather than through NullExpression.
            for (int m = 0; m < lWords; m++)
            {
                lBranch = lCase.Add();
                lConstant = new ConstantNode();
                lConstant.Value = new ConstantValue(aOwner.FInt32TypeDef);
                lConstant.Value.IntValue = m;
                lBranch.Add().Value = lConstant;
                lAssign = new AssignNode((ElementBase2)lCase);
                lBranch.Body = lAssign;
                lAssign.Target = new DefaultValueNode();
                lTest = new BinaryNode();
                lAssign.Source = lTest;
                lTest.Operator = BinaryOperator.NotEqual;
                lConstant = new ConstantNode();
                lTest.Right = lConstant;
                lTest.Type = aOwner.FBooleanTypeDef;
                lConstant.Value = new ConstantValue(aOwner.FUInt64TypeDef);
                lMask = new BinaryNode();
                lTest.Left = lMask;
                lFieldRef = new ParamRefNode();
                lMask.Left = lFieldRef;
                lFieldRef.Instance = new ArgumentLoad(1);
                lFieldRef.Field = aSet.GetField(m);
                lMask.Type = aOwner.FUInt64TypeDef;
                lMask.Right = new ConstantHandle();
                lMask.Operator = BinaryOperator.And;
            }
            // When the set type's code is not an integer code, a second op_In is added that takes
            // an element of the set type itself and forwards to the Int32 overload. lCall.Method
            // is captured before lMethod is reassigned, so the call targets the first op_In. The
            // element is passed with ParameterType Int32, and the set argument is passed
            // unchanged.
            if ((aSet.SetType != null) && !TypeUtils.IsIntegerTypeCode(aSet.SetType.Code))
            {
                lCall = new CallNode();
                lCall.Kind = CallKind.Normal;
                lCall.Method = lMethod;
                lCall.ValueType = aOwner.FBooleanTypeDef;
                lMethod = CompilerProject.AddMethod(aSet, "op_In", "OP_IN", MethodKind2.Operator, true, Visibility.Public);
                lMethod.Virtual = true;
                lMethod.Signature.ReturnType = aOwner.FBooleanTypeDef;
                lBody = new BlockNode2((ElementBase2)null);
                lMethod.Body = lBody;
                lParam = lMethod.Signature.AddParameter();
                lParam.Initialize("aElement", "AELEMENT");
                lParam.Type = aSet.SetType;
                lParam = lMethod.Signature.AddParameter();
                lParam.Initialize("aSource", "ASOUrCE");
                lParam.Type = aSet;
                lArg = lCall.Arguments.Add();
                lArg.Expression = new ArgumentLoad();
                lArg.ParameterType = aOwner.FInt32TypeDef;
                lCall.Arguments.Add().Expression = new ArgumentLoad(1);
                lAssign = new AssignNode(lMethod.Body);
                lBody.Add(lAssign);
                lAssign.Source = lCall;
                lAssign.Target = new DefaultValueNode();
            }

            // The GetHashCode override XORs the first min(lWords, 32) fields into a ConstantHandle
            // target and then folds the high half in with h ^ (h >> 32). A 40-word set hashes only
            // fields 0 through 31, and a 1-word set uses field 0 with no XOR.
            lMethod = CompilerProject.AddMethod(aSet, "GetHashCode", "GETHASHCODE", MethodKind2.Method, false, Visibility.Public);
            lMethod.Flags = MethodFlags.Override;
            lMethod.Signature.ReturnType = aOwner.FInt32TypeDef;
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lLocal = new AttributeSpec();
            lMethod.Variables.Add(lLocal);
            lLocal.Define("el", "EL");
            lLocal.VariableType = aOwner.FUInt64TypeDef;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lAssign.Target = new ConstantHandle();
            lFieldRef = new ParamRefNode();
            lFieldRef.Instance = new NullExpression();
            lFieldRef.Field = aSet.GetField(0);
            lLeft = lFieldRef;
            int lHashWords = (lWords > 32) ? 32 : lWords;
            // The chain is left-deep because each new Xor takes the previous expression as its
            // Left, so 3 words give ((f0 ^ f1) ^ f2).
            for (int i = 1; i < lHashWords; i++)
            {
                lTest = new BinaryNode();
                lTest.Left = lLeft;
                lLeft = lTest;
                lTest.Operator = BinaryOperator.Xor;
                lTest.Type = aOwner.FUInt64TypeDef;
                lFieldRef = new ParamRefNode();
                lFieldRef.Instance = new NullExpression();
                lFieldRef.Field = aSet.GetField(i);
                lTest.Right = lFieldRef;
            }
            lAssign.Source = lLeft;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lAssign.Target = new DefaultValueNode();
            lTest = new BinaryNode();
            lTest.Operator = BinaryOperator.Xor;
            lTest.Type = aOwner.FUInt64TypeDef;
            lTest.Left = new ConstantHandle();
            lShift = new BinaryNode();
            lTest.Right = lShift;
            lConstant = new ConstantNode();
            lShift.Right = lConstant;
            lConstant.Value = new ConstantValue(aOwner.FInt32TypeDef);
            lConstant.Value.IntValue = 32;
            lShift.Operator = BinaryOperator.ShiftRight;
            lShift.Type = aOwner.FUInt64TypeDef;
            lShift.Left = new ConstantHandle();
            lAssign.Source = lTest;

            // op_Equality compares the two sets word by word. Up to 32 words form one expression.
            // Beyond that, the result is first set to true and then refined by one statement per
            // chunk of 32 words, working from the highest chunk down.
            lMethod = CompilerProject.AddMethod(aSet, "op_Equality", "OP_EQUALITY", MethodKind2.Method, true, Visibility.Public);
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lMethod.Virtual = true;
            CompilerProject.AddParameter(lMethod, "aFirst", "AFIRST", aSet, ParameterMode.Positional);
            CompilerProject.AddParameter(lMethod, "aSecond", "ASECOND", aSet, ParameterMode.Positional);
            lMethod.Signature.ReturnType = aOwner.FBooleanTypeDef;
            if (lWords > 32)
            {
                lAssign = new AssignNode(lMethod.Body);
                lBody.Add(lAssign);
                lConstant = new ConstantNode();
                lAssign.Source = lConstant;
                lConstant.Value = new ConstantValue(aOwner.FBooleanTypeDef);
                lConstant.Value.BoolValue = true;
                lAssign.Target = new DefaultValueNode();
                // Index of the last chunk: 70 words give 70/32 = 2 minus 0, so the chunks are 2, 1
                // and 0. Chunk 2 covers bits 70%32-1 = 5 down to 0, which are fields 64 to 69.
                // With 64 words the subtraction gives 1, so two full chunks of 32 are built and no
                // empty chunk 2.
                int lLastChunk = (lWords / 32) - (((lWords % 32) != 0) ? 0 : 1);
                for (int lChunk = lLastChunk; lChunk >= 0; lChunk--)
                {
                    lAssign = new AssignNode(lMethod.Body);
                    lBody.Add(lAssign);
                    // Each chunk starts from DefaultValueNode, the value left by the previous
                    // statement, and wraps it once per word as "prev ? (a.f == b.f) : false". A
                    // mismatch in any word, including one from an earlier chunk, therefore yields
                    // false.
                    lLeft = new DefaultValueNode();
                    for (int lBit = (lChunk == (lWords / 32)) ? ((lWords % 32) - 1) : 31; lBit >= 0; lBit--)
                    {
                        lChoice = new ConditionalExpression();
                        lChoice.Condition = lLeft;
                        lChoice.ResultType = aOwner.FBooleanTypeDef;
                        lLeft = lChoice;
                        lChoice.FalseValue = aOwner.CreateBooleanConstant(null, false);
                        lTest = new BinaryNode();
                        lTest.Type = aOwner.FBooleanTypeDef;
                        lTest.Operator = BinaryOperator.Equal;
                        lChoice.TrueValue = lTest;
                        lFieldRef = new ParamRefNode();
                        lFieldRef.Instance = new ArgumentLoad(0);
                        lFieldRef.Field = aSet.GetField(lBit + (lChunk * 32));
                        lTest.Left = lFieldRef;
                        lFieldRef = new ParamRefNode();
                        lFieldRef.Instance = new ArgumentLoad(1);
                        lFieldRef.Field = aSet.GetField(lBit + (lChunk * 32));
                        lTest.Right = lFieldRef;
                    }
                    lAssign.Source = lLeft;
                    lAssign.Target = new DefaultValueNode();
                }
            }
            else
            {
                // With 32 words or fewer, the chain starts from the word-0 equality and wraps each
                // further word. 3 words give ((eq0 ? eq1 : false) ? eq2 : false).
                lAssign = new AssignNode(lMethod.Body);
                lBody.Add(lAssign);
                lTest = new BinaryNode();
                lTest.Type = aOwner.FBooleanTypeDef;
                lTest.Operator = BinaryOperator.Equal;
                lFieldRef = new ParamRefNode();
                lFieldRef.Instance = new ArgumentLoad(0);
                lFieldRef.Field = aSet.GetField(0);
                lTest.Left = lFieldRef;
                lFieldRef = new ParamRefNode();
                lFieldRef.Instance = new ArgumentLoad(1);
                lFieldRef.Field = aSet.GetField(0);
                lTest.Right = lFieldRef;
                lLeft = lTest;
                for (int j = 1; j < lWords; j++)
                {
                    lChoice = new ConditionalExpression();
                    lChoice.Condition = lLeft;
                    lChoice.ResultType = aOwner.FBooleanTypeDef;
                    lLeft = lChoice;
                    lChoice.FalseValue = aOwner.CreateBooleanConstant(null, false);
                    lTest = new BinaryNode();
                    lTest.Type = aOwner.FBooleanTypeDef;
                    lTest.Operator = BinaryOperator.Equal;
                    lChoice.TrueValue = lTest;
                    lFieldRef = new ParamRefNode();
                    lFieldRef.Instance = new ArgumentLoad(0);
                    lFieldRef.Field = aSet.GetField(j);
                    lTest.Left = lFieldRef;
                    lFieldRef = new ParamRefNode();
                    lFieldRef.Instance = new ArgumentLoad(1);
                    lFieldRef.Field = aSet.GetField(j);
                    lTest.Right = lFieldRef;
                }
                lAssign.Source = lLeft;
                lAssign.Target = new DefaultValueNode();
            }

            // op_Inequality negates a call to OP_EQUALITY with both arguments in order. It is
            // found by name, so op_Equality must already be built.
            lMethod = CompilerProject.AddMethod(aSet, "op_Inequality", "OP_INEQUALITY", MethodKind2.Method, true, Visibility.Public);
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lMethod.Virtual = true;
            CompilerProject.AddParameter(lMethod, "aFirst", "AFIRST", aSet, ParameterMode.Positional);
            CompilerProject.AddParameter(lMethod, "aSecond", "ASECOND", aSet, ParameterMode.Positional);
            lMethod.Signature.ReturnType = aOwner.FBooleanTypeDef;
            lCall = new CallNode();
            lCall.Kind = CallKind.Normal;
            lCall.Method = aSet.GetMethod("OP_EQUALITY");
            lArg = lCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new ArgumentLoad(0);
            lArg = lCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new ArgumentLoad(1);
            lCall.ValueType = aOwner.FBooleanTypeDef;
            lUnary = new UnaryNode();
            lUnary.Type = aOwner.FBooleanTypeDef;
            lUnary.Operator = UnaryOperator.Not;
            lUnary.Operand = lCall;
            lAssign.Source = lUnary;
            lAssign.Target = new DefaultValueNode();

            // The Equals override yields false unless obj Is the set type; the Is test guards the
            // As cast. When it passes, op_Equality is called with NullExpression, the same
            // instance node used for the set's own fields, as the first argument and obj As the
            // set as the second.
            lMethod = CompilerProject.AddMethod(aSet, "Equals", "EQUALS", MethodKind2.Method, false, Visibility.Public);
            lMethod.Flags = MethodFlags.Override;
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lMethod.Virtual = true;
            CompilerProject.AddParameter(lMethod, "obj", "OBJ", aOwner.FObjectTypeDef, ParameterMode.Positional);
            lMethod.Signature.ReturnType = aOwner.FBooleanTypeDef;
            lCall = new CallNode();
            lCall.Kind = CallKind.Normal;
            lCall.Method = aSet.GetMethod("OP_EQUALITY");
            lArg = lCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new NullExpression();
            lArg = lCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lTest = new BinaryNode();
            lTest.Left = new ArgumentLoad(0);
            lTest.Right = new LocalVariableExpression((Annotation)null, (TypeSymbol)aSet);
            lTest.Type = aSet;
            lTest.Operator = BinaryOperator.As;
            lArg.Expression = lTest;
            lCall.ValueType = aOwner.FBooleanTypeDef;
            lMask = new BinaryNode();
            lMask.Type = aOwner.FBooleanTypeDef;
            lMask.Operator = BinaryOperator.Is;
            lMask.Left = new ArgumentLoad();
            lMask.Right = new LocalVariableExpression((Annotation)null, (TypeSymbol)aSet);
            lChoice = new ConditionalExpression();
            lChoice.ResultType = aOwner.FBooleanTypeDef;
            lChoice.Condition = lMask;
            lChoice.FalseValue = aOwner.CreateBooleanConstant(null, false);
            lChoice.TrueValue = lCall;
            lAssign.Source = lChoice;
            lAssign.Target = new DefaultValueNode();

            // op_Addition is the union. Each result word is a.word | b.word, e.g. 0b0101 | 0b0011
            // = 0b0111.
            lMethod = CompilerProject.AddMethod(aSet, "op_Addition", "OP_ADDITION", MethodKind2.Method, true, Visibility.Public);
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lMethod.Virtual = true;
            CompilerProject.AddParameter(lMethod, "aFirst", "AFIRST", aSet, ParameterMode.Positional);
            CompilerProject.AddParameter(lMethod, "aSecond", "ASECOND", aSet, ParameterMode.Positional);
            lMethod.Signature.ReturnType = aSet;
            // These three nodes are created once here and reused by op_Multiply. op_Subtraction
            // reuses lLeft and lRight but builds a new ArgumentLoad(1) for its second operand.
            lLeft = new DefaultValueNode();
            lRight = new ArgumentLoad(0);
            lOther = new ArgumentLoad(1);
            for (int i = 0; i < lWords; i++)
            {
                lAssign = new AssignNode(lMethod.Body);
                lBody.Add(lAssign);
                lFieldRef = new ParamRefNode();
                lAssign.Target = lFieldRef;
                lFieldRef.Instance = lLeft;
                lFieldRef.Field = aSet.GetField(i);
                lTest = new BinaryNode();
                lAssign.Source = lTest;
                lFieldRef = new ParamRefNode();
                lTest.Left = lFieldRef;
                lFieldRef.Instance = lRight;
                lFieldRef.Field = aSet.GetField(i);
                lTest.Operator = BinaryOperator.Or;
                lTest.Type = aOwner.FUInt64TypeDef;
                lFieldRef = new ParamRefNode();
                lTest.Right = lFieldRef;
                lFieldRef.Instance = lOther;
                lFieldRef.Field = aSet.GetField(i);
            }

            // op_Multiply is the intersection. Each result word is a.word & b.word, e.g. 0b0101 &
            // 0b0011 = 0b0001.
            lMethod = CompilerProject.AddMethod(aSet, "op_Multiply", "OP_MULTIPLY", MethodKind2.Method, true, Visibility.Public);
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lMethod.Virtual = true;
            CompilerProject.AddParameter(lMethod, "aFirst", "AFIRST", aSet, ParameterMode.Positional);
            CompilerProject.AddParameter(lMethod, "aSecond", "ASECOND", aSet, ParameterMode.Positional);
            lMethod.Signature.ReturnType = aSet;
            for (int i = 0; i < lWords; i++)
            {
                lAssign = new AssignNode(lMethod.Body);
                lBody.Add(lAssign);
                lFieldRef = new ParamRefNode();
                lAssign.Target = lFieldRef;
                lFieldRef.Instance = lLeft;
                lFieldRef.Field = aSet.GetField(i);
                lTest = new BinaryNode();
                lAssign.Source = lTest;
                lFieldRef = new ParamRefNode();
                lTest.Left = lFieldRef;
                lFieldRef.Instance = lRight;
                lFieldRef.Field = aSet.GetField(i);
                lTest.Operator = BinaryOperator.And;
                lTest.Type = aOwner.FUInt64TypeDef;
                lFieldRef = new ParamRefNode();
                lTest.Right = lFieldRef;
                lFieldRef.Instance = lOther;
                lFieldRef.Field = aSet.GetField(i);
            }

            // op_Subtraction keeps the bits of a that are not in b: a.word & ~b.word, e.g. 0b0101
            // & ~0b0011 = 0b0100.
            lMethod = CompilerProject.AddMethod(aSet, "op_Subtraction", "OP_SUBTRACTION", MethodKind2.Method, true, Visibility.Public);
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lMethod.Virtual = true;
            CompilerProject.AddParameter(lMethod, "aFirst", "AFIRST", aSet, ParameterMode.Positional);
            CompilerProject.AddParameter(lMethod, "aSecond", "ASECOND", aSet, ParameterMode.Positional);
            lMethod.Signature.ReturnType = aSet;
            for (int i = 0; i < lWords; i++)
            {
                lAssign = new AssignNode(lMethod.Body);
                lBody.Add(lAssign);
                lFieldRef = new ParamRefNode();
                lAssign.Target = lFieldRef;
                lFieldRef.Instance = lLeft;
                lFieldRef.Field = aSet.GetField(i);
                lTest = new BinaryNode();
                lAssign.Source = lTest;
                lFieldRef = new ParamRefNode();
                lTest.Left = lFieldRef;
                lFieldRef.Instance = lRight;
                lFieldRef.Field = aSet.GetField(i);
                lTest.Operator = BinaryOperator.And;
                lTest.Type = aOwner.FUInt64TypeDef;
                lUnary = new UnaryNode();
                lTest.Right = lUnary;
                lUnary.Type = aOwner.FUInt64TypeDef;
                lUnary.Operator = UnaryOperator.Not;
                lFieldRef = new ParamRefNode();
                lUnary.Operand = lFieldRef;
                lFieldRef.Instance = new ArgumentLoad(1);
                lFieldRef.Field = aSet.GetField(i);
            }

            // Subset test written as (a * b) == a, using OP_MULTIPLY and OP_EQUALITY found by
            // name. For a = {1} and b = {1,2}, a*b = {1} equals a, giving true. For a = {1,3}, a*b
            // = {1} differs from a, giving false.
            lMethod = CompilerProject.AddMethod(aSet, "op_LessThanOrEqual", "OP_LESSTHANOREQUAL", MethodKind2.Method, true, Visibility.Public);
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lMethod.Virtual = true;
            CompilerProject.AddParameter(lMethod, "aFirst", "AFIRST", aSet, ParameterMode.Positional);
            CompilerProject.AddParameter(lMethod, "aSecond", "ASECOND", aSet, ParameterMode.Positional);
            lMethod.Signature.ReturnType = aOwner.FBooleanTypeDef;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lAssign.Target = new DefaultValueNode();
            lCall = new CallNode();
            lOuterCall = new CallNode();
            lAssign.Source = lOuterCall;
            lCall.Method = aSet.GetMethod("OP_MULTIPLY");
            lCall.ValueType = aSet;
            lArg = lCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new ArgumentLoad(0);
            lArg = lCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new ArgumentLoad(1);
            lOuterCall.Method = aSet.GetMethod("OP_EQUALITY");
            lOuterCall.ValueType = aOwner.FBooleanTypeDef;
            lArg = lOuterCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = lCall;
            lArg = lOuterCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new ArgumentLoad(0);

            // Superset test written as (b * a) == b, which holds exactly when every element of b
            // is also in a.
            lMethod = CompilerProject.AddMethod(aSet, "op_GreaterThanOrEqual", "OP_GREATERTHANOREQUAL", MethodKind2.Method, true, Visibility.Public);
            lBody = new BlockNode2((ElementBase2)null);
            lMethod.Body = lBody;
            lMethod.Virtual = true;
            CompilerProject.AddParameter(lMethod, "aFirst", "AFIRST", aSet, ParameterMode.Positional);
            CompilerProject.AddParameter(lMethod, "aSecond", "ASECOND", aSet, ParameterMode.Positional);
            lMethod.Signature.ReturnType = aOwner.FBooleanTypeDef;
            lAssign = new AssignNode(lMethod.Body);
            lBody.Add(lAssign);
            lAssign.Target = new DefaultValueNode();
            lCall = new CallNode();
            lOuterCall = new CallNode();
            lAssign.Source = lOuterCall;
            lCall.Method = aSet.GetMethod("OP_MULTIPLY");
            lCall.ValueType = aSet;
            lArg = lCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new ArgumentLoad(1);
            lArg = lCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new ArgumentLoad(0);
            lOuterCall.Method = aSet.GetMethod("OP_EQUALITY");
            lOuterCall.ValueType = aOwner.FBooleanTypeDef;
            lArg = lOuterCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = lCall;
            lArg = lOuterCall.Arguments.Add();
            lArg.ParameterType = aSet;
            lArg.Expression = new ArgumentLoad(1);

            // Comments.Tag is cleared on every method of aSet, counting any that were present
            // before this call, not only the ones added here.
            for (int i = 0; i < aSet.MethodCount; i++)
            {
                aSet.GetMethod(i).Comments.Tag = null;
            }
            // Reaching this point does not mean the build had no errors, since several checks
            // above only set HasFatalError and continue.
            return true;
        }
    }
}
