/*
 * Generates code for three kinds of composite expression: coalescing chains (EmitCompositeValue),
 * set literals (EmitSetLiteral) and array literals (EmitArrayValue, or TryEmitStaticBlob when the
 * array can be packed into a read-only byte blob). All of them work through a shared EmitContext:
 * Builder receives instructions, Locals hands out temporaries, Resolver records diagnostics, and
 * AdjustStack keeps the tracked stack depth in step with what was emitted. Nested static-array
 * literals are flattened by CollectArrayElements into leaf nodes paired with index vectors, and
 * both the element-by-element path and the blob path use that flattening. CountElements and
 * CountLeafElements size a literal so TryEmitStaticBlob can decline small arrays. The expression's
 * Storage field carries results between steps: a local index for sets and arrays, or the blob
 * handle from TryEmitStaticBlob.
 */
namespace App.Codegen
{
    using CoreModel;
    using OpCode = Metadata.OpCode;
    using ConstantExpression = CodeModel.ConstantInitializer;
    using MemberReference = App.Codegen.IReference;
    using TypeKind = CoreModel.TypeKind;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using BranoMex.Prirara.Cirrus;
    using App.Semantics;

    internal partial class CodeGenerator
    {
        /// <summary>
        /// Emits a left-to-right fallback chain over value.Parts. Every part except the last is
        /// tested, and the first one that passes the test leaves its value on the stack and jumps
        /// to a shared end label. The last part is the unconditional fallback. Example: with parts
        /// a, b, c, if a fails its test and b has a value, b is converted to value.Type and control
        /// jumps to the end without evaluating c. Returns false as soon as preparing, emitting or
        /// converting any part fails.
        /// </summary>
        private static bool EmitCompositeValue(EmitContext context, CompositeValue value)
        {
            // Labels and conditional branches are emitted below, so the context is flagged as
            // containing branches.
            context.HasBranches = true;
            MemberReference nullableConstructor = null;
            MemberList methods = null;
            int i;
            MethodSymbol method;
            // A nullable result type needs a constructor to re-wrap an unwrapped nullable part. It
            // is looked up once here and reused for every such part.
            if (value.Type.IsNullable)
            {
                methods = new MemberList();
                value.Type.GetConstructors(MemberFilter.Public, methods);
                for (i = 0; i < methods.Count; i++)
                {
                    method = methods.GetItem(i);
                    // Takes the first public constructor whose single parameter accepts the
                    // result's generic argument. If none matches, nullableConstructor stays null.
                    if (method.ParameterCount == 1 && OverloadResolver.IsAssignable(method.GetParameter(0).Type, value.Type.GetGenInstParam(0), false, null, false))
                    {
                        nullableConstructor = context.Module.ResolveMember(value.Type as GenericInstance, method);
                        break;
                    }
                }
            }
            // Every successful part jumps to this label, and the last part falls through to it, so
            // exactly one converted value is on the stack when control arrives.
            object endLabel = context.Builder.GetCodeGen();
            ExpressionNode part;
            // The last part is left out of this loop because it is emitted below without a test.
            for (int index = 0; index < value.Parts.Count - 1; index++)
            {
                part = value.Parts[index].Value;
                if (!PrepareNode(context, part, EmitMode.Value) || !EmitNode(context, part, EmitMode.Value))
                {
                    return false;
                }
                TypeReference partType = context.Resolver.GetArgumentType(context.Locals, part);
                // A non-nullable part is converted first, then duplicated. The True branch
                // consumes the copy and jumps with the original still on the stack. On
                // fall-through the original is popped and the next part is tried.
                if (!partType.IsNullable)
                {
                    if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Locals, part), value.Type, part.ValueKind == ValueKind.Constant))
                    {
                        return false;
                    }
                    // The duplicate adds one slot. The branch and the pop remove two between them,
                    // so the tracked depth ends one below where it was before the part was
                    // evaluated.
                    context.AdjustStack(1);
                    context.Builder.EmitOp(OpKind.Duplicate);
                    context.Builder.EmitBranch(ScopeKind.True, endLabel);
                    context.AdjustStack(-2);
                    context.Builder.EmitOp(OpKind.Pop);
                }
                else
                {
                    // A nullable part is tested through its HasValue getter on a temporary local
                    // rather than by a direct truth branch.
                    int local = context.Locals.Allocate(partType);
                    // The list may still hold the constructors found above, so it is reused after
                    // clearing instead of being allocated again.
                    if (methods == null)
                    {
                        methods = new MemberList();
                    }
                    else
                    {
                        methods.Clear();
                    }
                    // Relies on the nullable part type exposing a public GET_HASVALUE method,
                    // because item 0 is taken without a count check.
                    partType.GetMethods(MemberFilter.Public, "GET_HASVALUE", methods);
                    context.Builder.EmitLdcI4(local);
                    context.Builder.EmitLoadLocal(local, true);
                    context.Builder.EmitMember(RefKind.Call, context.Module.ResolveMember(partType as GenericInstance, methods.GetItem(0)));
                    // The getter call takes the address and leaves a bool, and the False branch
                    // consumes it, which gives these two adjustments.
                    context.AdjustStack(1);
                    context.AdjustStack(-2);
                    object nextLabel = context.Builder.GetCodeGen();
                    // A part without a value skips to nextLabel, where the following part is
                    // tried. The local is not loaded on that path.
                    context.Builder.EmitBranch(ScopeKind.False, nextLabel);
                    // If the whole nullable part is assignable to the result type it is loaded as
                    // is. Otherwise its underlying value is extracted through GetValueMethod and
                    // converted.
                    if (OverloadResolver.IsAssignable(partType, value.Type, false, null, false))
                    {
                        context.Builder.EmitLoadLocal(local, false);
                    }
                    else
                    {
                        context.Builder.EmitLoadLocal(local, true);
                        context.Builder.EmitMember(RefKind.Call, context.Module.ResolveMember(partType as GenericInstance, ((NullableType)partType).GetValueMethod()));
                        // For a nullable result, the extracted value is converted to the result's
                        // underlying type and then wrapped again by the constructor found at the
                        // top.
                        if (value.Type.IsNullable)
                        {
                            if (!EmitTypeConversion(context, partType.GetGenInstParam(0), value.Type.GetGenInstParam(0), false))
                            {
                                return false;
                            }
                            context.Builder.EmitMember(RefKind.NewObject, nullableConstructor);
                        }
                        else if (!EmitTypeConversion(context, partType.GetGenInstParam(0), value.Type, false))
                        {
                            return false;
                        }
                    }
                    // The temporary is released before the jump, because the loaded value no
                    // longer depends on it.
                    context.Locals.Release(local);
                    context.Builder.EmitBranch(ScopeKind.Always, endLabel);
                    // nextLabel is placed after the unconditional jump, so only the "no value"
                    // branch reaches the next part.
                    context.Builder.SetCodeGen(nextLabel);
                }
            }
            // The last part is emitted and converted without any test, so the chain always yields
            // a value of value.Type.
            part = value.Parts[value.Parts.Count - 1].Value;
            if (!PrepareNode(context, part, EmitMode.Value) || !EmitNode(context, part, EmitMode.Value) || !EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Locals, part), value.Type, part.ValueKind == ValueKind.Constant))
            {
                return false;
            }
            context.Builder.SetCodeGen(endLabel);
            return true;
        }


        /// <summary>
        /// Builds a set value in a local, recorded in setValue.Storage. Constant members are packed
        /// into 64-bit words and passed to a set constructor. Members that are not constant are
        /// added afterwards through the set type's SET and SETRANGE methods. Returns false after
        /// recording a diagnostic when a constant is out of range or of the wrong type, when no
        /// suitable constructor exists, or when anything in the constant phase throws.
        /// </summary>
        internal static bool EmitSetLiteral(EmitContext context, ArrayExpression setValue)
        {
            // First pass: allConstant tells whether every member and range endpoint is constant,
            // and constantCount counts the constant scalars and constant endpoints. A range adds
            // up to two.
            int constantCount = 0;
            bool allConstant = true;
            int i;
            ExpressionNode element;
            for (i = 0; i < setValue.Count; i++)
            {
                element = setValue[i];
                if (element.ValueKind == ValueKind.Range)
                {
                    if (((BinaryExpression)element).Left.ValueKind != ValueKind.Constant)
                    {
                        allConstant = false;
                    }
                    else
                    {
                        constantCount++;
                    }
                    if (((BinaryExpression)element).Right.ValueKind != ValueKind.Constant)
                    {
                        allConstant = false;
                    }
                    else
                    {
                        constantCount++;
                    }
                }
                else if (element.ValueKind != ValueKind.Constant)
                {
                    allConstant = false;
                }
                else
                {
                    constantCount++;
                }
            }
            // The word-array constructor is used when the whole literal is constant or when more
            // than one constant was found. Example: [x, 3, 5] gives constantCount 2, so 3 and 5
            // are packed and only x is added later. [x, 3] gives 1 and skips this block entirely.
            // An empty literal counts as all-constant and also comes here, with no bits set.
            if (allConstant || constantCount > 1)
            {
                // IsSet is used as the number of 64-bit words, so the valid bit indices run from 0
                // to IsSet*64-1. With IsSet 4 that is 0 to 255.
                BitSetBuilder bits = new BitSetBuilder(setValue.Type.IsSet);
                // location follows the item being processed so the catch block can attach its
                // diagnostic to the offending element.
                SourceLocation location = null;
                try
                {
                    for (int index = 0; index < setValue.Count; index++)
                    {
                        ExpressionNode item = setValue[index];
                        location = item;
                        if (item.ValueKind == ValueKind.Constant)
                        {
                            ConstantExpression constant = (ConstantExpression)item;
                            // A constant member must have a type and must be an integer kind or
                            // one of the two other accepted type codes. Otherwise a type-mismatch
                            // diagnostic naming the expected ordinal type is reported.
                            if (constant.Value == null || constant.Value.Type == null || !Helpers.IsIntegerKind(constant.Value.TypeCode) && constant.Value.TypeCode != 203 && constant.Value.TypeCode != 2)
                            {
                                context.Resolver.AddDiagnostic(location, OpCode.GenTypeMismatchAssign, String.Concat(Helpers.GetDisplayTypeName(constant.Value.Type), "|", BranoMex.Prirara.Compiler.Properties.Resources.COOrdinalType));
                                return false;
                            }
                            long bit = constant.Value.Int64Value;
                            // A bit outside the set's capacity is rejected rather than truncated.
                            // Example: with IsSet 1, the value 64 fails because only 0 to 63 fit.
                            if (bit < 0L || bit >= setValue.Type.IsSet * 64)
                            {
                                context.Resolver.AddDiagnostic(location, OpCode.GenTypeMismatch, "");
                                return false;
                            }
                            bits.Set((int)bit);
                        }
                        else if (item.ValueKind == ValueKind.Range && ((BinaryExpression)item).Left.ValueKind == ValueKind.Constant && ((BinaryExpression)item).Right.ValueKind == ValueKind.Constant)
                        {
                            ConstantExpression low = (ConstantExpression)((BinaryExpression)item).Left;
                            ConstantExpression high = (ConstantExpression)((BinaryExpression)item).Right;
                            if (!Helpers.IsIntegerKind(low.Value.TypeCode) && low.Value.TypeCode != 203 && low.Value.TypeCode != 2)
                            {
                                context.Resolver.AddDiagnostic(low, OpCode.GenTypeMismatch, String.Concat(Helpers.GetDisplayTypeName(low.Value.Type), "|", BranoMex.Prirara.Compiler.Properties.Resources.COOrdinalType));
                                return false;
                            }
                            if (!Helpers.IsIntegerKind(high.Value.TypeCode) && high.Value.TypeCode != 203 && high.Value.TypeCode != 2)
                            {
                                context.Resolver.AddDiagnostic(high, OpCode.GenTypeMismatch, String.Concat(Helpers.GetDisplayTypeName(high.Value.Type), "|", BranoMex.Prirara.Compiler.Properties.Resources.COOrdinalType));
                                return false;
                            }
                            long lowBit = low.Value.Int64Value;
                            long highBit = high.Value.Int64Value;
                            if (lowBit < 0L || lowBit >= setValue.Type.IsSet * 64)
                            {
                                context.Resolver.AddDiagnostic(low, OpCode.GenTypeMismatch, "");
                                return false;
                            }
                            if (highBit < 0L || highBit >= setValue.Type.IsSet * 64)
                            {
                                context.Resolver.AddDiagnostic(high, OpCode.GenTypeMismatch, "");
                                return false;
                            }
                            // The bounds are checked separately but not against each other, and
                            // both are narrowed to int only after the range checks.
                            bits.SetRange((int)lowBit, (int)highBit);
                        }
                    }
                    // Keeps only public constructors with exactly one array parameter of element
                    // type code 10. The loop walks backwards so RemoveAt does not shift entries
                    // that have not been visited yet.
                    MemberList constructors = new MemberList();
                    setValue.Type.GetConstructors(MemberFilter.Public, constructors);
                    for (int c = constructors.Count - 1; c >= 0; c--)
                    {
                        MethodSymbol candidate = constructors.GetItem(c);
                        if (candidate.ParameterCount != 1 || !candidate.GetParameter(0).Type.IsArray || candidate.GetParameter(0).Type.SubType.TypeCode != 10)
                        {
                            constructors.RemoveAt(c);
                        }
                    }
                    // Without such a constructor the packed words cannot be passed, so the literal
                    // is rejected with a diagnostic on the whole set.
                    if (constructors.Count == 0)
                    {
                        context.Resolver.AddDiagnostic(setValue, OpCode.GenTypeMismatch, "");
                        return false;
                    }
                    // Each packed word becomes a UInt64 constant in a synthetic array literal
                    // typed as the constructor's parameter, and it is emitted like any other array
                    // expression.
                    ulong[] words = bits.ToArray();
                    MethodSymbol setConstructor = constructors.GetItem(0);
                    ArrayExpression wordArray = new ArrayExpression();
                    wordArray.Position.CopyFrom(setValue.Position);
                    wordArray.Type = setConstructor.GetParameter(0).Type;
                    for (int w = 0; w < words.Length; w++)
                    {
                        ConstantExpression word = new ConstantExpression();
                        word.Value = new ConstantValue(context.Resolver.FUInt64TypeDef);
                        word.Value.UInt64Value = words[w];
                        wordArray.Add(word);
                    }
                    // A synthetic new-object call is built and sent through the normal
                    // PrepareNode/EmitNode path instead of emitting the constructor call directly.
                    CallNode call = new CallNode();
                    call.Kind = CallKind.NewObject;
                    call.Method = setConstructor;
                    call.Arguments.Add().Value = wordArray;
                    call.Arguments[0].ParameterType = setConstructor.GetParameter(0).Type;
                    call.ResultType = setValue.Type;
                    int setLocal = context.Locals.Allocate(setValue.Type);
                    if (!PrepareNode(context, call, EmitMode.Value) || !EmitNode(context, call, EmitMode.Value))
                    {
                        return false;
                    }
                    // The constructed set is handed to the allocated local via EmitLdcI4, which
                    // removes one slot. Recording the local in Storage lets the phase below add to
                    // the same set.
                    context.Builder.EmitLdcI4(setLocal);
                    context.AdjustStack(-1);
                    setValue.Storage = setLocal;
                }
                catch
                {
                    // Any exception in the constant phase becomes a type-mismatch diagnostic at
                    // the last item visited, or at the set itself if no item was reached.
                    if (location == null)
                    {
                        location = setValue;
                    }
                    context.Resolver.AddDiagnostic(location, OpCode.GenTypeMismatch, "");
                    return false;
                }
            }
            // Second phase, only when some member is not constant. It adds those members, plus the
            // constants when no word array was built, to a local set.
            if (!allConstant)
            {
                int local;
                // When the constructor phase ran, its local is reused. Otherwise a fresh local is
                // allocated and initialised through its address, so SET and SETRANGE start from an
                // empty set.
                if (setValue.Storage is int)
                {
                    local = (int)setValue.Storage;
                }
                else
                {
                    local = context.Locals.Allocate(setValue.Type);
                    context.Builder.EmitLoadLocal(local, true);
                    context.Builder.EmitInitObject(context.Module.GetTypeRef(setValue.Type));
                    setValue.Storage = local;
                }
                ConstantHandle localHandle = new ConstantHandle(local);
                // From here on, allConstant means the constants are already in the set, so items
                // that are fully constant are skipped. With at most one constant nothing was
                // packed, and every item, constants included, goes through SET or SETRANGE.
                if (constantCount > 1)
                {
                    allConstant = true;
                }
                for (int index = 0; index < setValue.Count; index++)
                {
                    ExpressionNode item = setValue[index];
                    // Only item 0 of the lookups below is used, so the set type must expose public
                    // SETRANGE and SET methods.
                    MemberList setMethods = new MemberList();
                    TypeReference itemType;
                    if (item.ValueKind == ValueKind.Range)
                    {
                        BinaryExpression range = (BinaryExpression)item;
                        // A range is emitted when nothing was packed or when either endpoint is
                        // not constant. Both endpoints are converted to the set's element type
                        // before SETRANGE is called on the set's address.
                        if (!allConstant || range.Left.ValueKind != ValueKind.Constant || range.Right.ValueKind != ValueKind.Constant)
                        {
                            EmitNode(context, localHandle, EmitMode.Address);
                            itemType = context.Resolver.GetArgumentType(context.Locals, range.Left);
                            EmitNode(context, range.Left, EmitMode.Normal);
                            EmitTypeConversion(context, itemType, setValue.Type.SetType, range.Left.ValueKind == ValueKind.Constant);
                            itemType = context.Resolver.GetArgumentType(context.Locals, range.Right);
                            EmitNode(context, range.Right, EmitMode.Normal);
                            EmitTypeConversion(context, itemType, setValue.Type.SetType, range.Right.ValueKind == ValueKind.Constant);
                            setMethods.Clear();
                            setValue.Type.GetMethods(MemberFilter.Public, "SETRANGE", setMethods);
                            context.Builder.EmitMember(RefKind.Call, context.Module.ResolveMember(setMethods.GetItem(0)));
                            // SETRANGE consumes the set address and two endpoints, three slots in
                            // all.
                            context.AdjustStack(-3);
                        }
                    }
                    else if (!allConstant || item.ValueKind != ValueKind.Constant)
                    {
                        itemType = context.Resolver.GetArgumentType(context.Locals, item);
                        EmitNode(context, localHandle, EmitMode.Address);
                        EmitNode(context, item, EmitMode.Normal);
                        EmitTypeConversion(context, itemType, setValue.Type.SetType, item.ValueKind == ValueKind.Constant);
                        setMethods.Clear();
                        setValue.Type.GetMethods(MemberFilter.Public, "SET", setMethods);
                        context.Builder.EmitMember(RefKind.Call, context.Module.ResolveMember(setMethods.GetItem(0)));
                        // SET consumes the set address and one element, two slots in all.
                        context.AdjustStack(-2);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Recursively flattens a nested array literal into leaf entries, each paired with its
        /// index vector. lengths[d] of -1 means the extent of dimension d is not fixed yet. A null
        /// context makes the method fail silently without diagnostics, which TryEmitStaticBlob
        /// relies on.
        /// </summary>
        internal static bool CollectArrayElements(EmitContext context, int[] lengths, int[] lowBounds, int[] indices, IList<LocalMap> elements, int dimension, ArrayExpression array)
        {
            int i;
            ExpressionNode element;
            int count = array.Count;
            // A known extent must match exactly. The diagnostic gives the 1-based dimension, the
            // actual count and the expected count.
            if (lengths[dimension] != -1 && count != lengths[dimension])
            {
                if (context != null)
                {
                    context.Module.HasErrors = true;
                    context.Resolver.AddDiagnostic(array, OpCode.GenArrayLengthMismatch, String.Concat(new string[]
                    {
                (dimension + 1).ToString(NumberFormatInfo.InvariantInfo),
                "|",
                count.ToString(NumberFormatInfo.InvariantInfo),
                "|",
                lengths[dimension].ToString(NumberFormatInfo.InvariantInfo)
                    }));
                }
                return false;
            }
            // Fixing the extent on first sight makes later sibling sub-arrays of the same
            // dimension match it, so ragged literals are rejected.
            lengths[dimension] = count;
            for (i = 0; i < count; i++)
            {
                // Indices are stored offset by the dimension's low bound. Example: for bounds
                // [1..2, 0..2] and literal ((a,b,c),(d,e,f)), e gets the indices [2, 1].
                indices[dimension] = i + lowBounds[dimension];
                element = array[i];
                // At the innermost dimension each element is a leaf. At every other dimension it
                // must itself be an array literal.
                if (dimension == lengths.Length - 1)
                {
                    elements.Add(new LocalMap(element, indices));
                }
                else
                {
                    if (element.ValueKind != ValueKind.Array)
                    {
                        if (context != null)
                        {
                            context.Module.HasErrors = true;
                            context.Resolver.AddDiagnostic(element, OpCode.GenArrayExpected, "");
                        }
                        return false;
                    }
                    // Recursion shares the lengths and indices arrays, so the outer index set
                    // before the call stays in place while the inner dimension varies.
                    if (!CollectArrayElements(context, lengths, lowBounds, indices, elements, dimension + 1, (ArrayExpression)element))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the array referenced by array.Storage. Static arrays are flattened and assigned
        /// element by element through multi-index targets. Dynamic arrays are created with
        /// array.Count elements and assigned one index at a time. Returns false if flattening fails
        /// or any element cannot be converted to the target.
        /// </summary>
        internal static bool EmitArrayValue(EmitContext context, ArrayExpression array)
        {
            TypeReference type = array.Type;
            if (type.Kind == TypeKind.StaticArray)
            {
                ArrayType arrayType = (ArrayType)type;
                int[] lowBounds = arrayType.LowBounds;
                int[] highBounds = arrayType.HighBounds;
                int[] lengths = new int[arrayType.ArrayDim];
                // A dimension lacking a low or high bound gets -1, so its extent is taken from the
                // literal during collection. Otherwise the extent is high minus low plus one, so
                // 1..5 gives 5.
                for (int d = 0; d < lengths.Length; d++)
                {
                    if (d >= lowBounds.Length)
                    {
                        lengths[d] = -1;
                    }
                    else if (d >= highBounds.Length)
                    {
                        lengths[d] = -1;
                    }
                    else
                    {
                        lengths[d] = highBounds[d] - lowBounds[d] + 1;
                    }
                }
                int[] indices = new int[lengths.Length];
                List<LocalMap> elements = new List<LocalMap>();
                if (!CollectArrayElements(context, lengths, lowBounds, indices, elements, 0, array))
                {
                    return false;
                }
                // Only reference-typed static arrays are allocated here. A value-type array is
                // assumed to already occupy the storage slot.
                if (!type.IsValueType)
                {
                    // The extents are pushed in dimension order and counted on the tracked stack.
                    // The allocation consumes them and EmitLdcI4 hands the new array to the
                    // storage slot.
                    context.AdjustStack(lengths.Length);
                    for (int d = 0; d < lengths.Length; d++)
                    {
                        ((IStackBuilder)context.Builder).PushInt32(lengths[d]);
                    }
                    // Types that need nested-array construction are built through the array type's
                    // constructor instead of a plain new-array instruction.
                    if (!NeedsNestedArray(type))
                    {
                        context.Builder.EmitNewArray(context.Module.GetTypeRef(type.SubType));
                    }
                    else
                    {
                        context.Builder.EmitMember(RefKind.NewObject, context.Module.ResolveMember(arrayType.Constructor));
                    }
                    context.Builder.EmitLdcI4((int)array.Storage);
                    context.AdjustStack(-lengths.Length);
                }
                // One reusable index target holds a constant per dimension and points at the
                // storage slot. Its constants are overwritten for each element instead of building
                // a node per element.
                ArgumentsNode target = new ArgumentsNode();
                target.Position.CopyFrom(array.Position);
                for (int d = 0; d < lengths.Length; d++)
                {
                    target.Add(new ConstantExpression(context.Resolver.FInt32TypeDef, 0));
                }
                target.Target = new ConstantHandle((int)array.Storage);
                for (int e = 0; e < elements.Count; e++)
                {
                    LocalMap entry = elements[e];
                    for (int k = 0; k < entry.Indices.Length; k++)
                    {
                        ((ConstantExpression)target[k]).Value.Int32Value = entry.Indices[k];
                    }
                    // The leaf is converted and assigned to the target at the current indices, and
                    // the first failure stops the whole literal.
                    if (!EmitImplicitConversion(context, entry.Signature, target))
                    {
                        return false;
                    }
                }
            }
            else
            {
                ((IStackBuilder)context.Builder).PushInt32(array.Count);
                // The pushed count is tracked here, and the new array is then handed to the
                // storage slot, which removes it again.
                context.AdjustStack(1);
                context.Builder.EmitNewArray(context.Module.GetTypeRef(type.SubType));
                context.Builder.EmitLdcI4((int)array.Storage);
                context.AdjustStack(-1);
                ArgumentsNode target = new ArgumentsNode();
                target.Position.CopyFrom(array.Position);
                // A single-index target over the storage slot is reused for all elements by
                // rewriting its one constant.
                target.Target = new ConstantHandle();
                ((ConstantHandle)target.Target).Index = (int)array.Storage;
                target.Add(new ConstantExpression(context.Resolver.FInt32TypeDef, 0));
                for (int i = 0; i < array.Count; i++)
                {
                    // Integral constant zeros in arrays of numeric element type are skipped,
                    // because the newly allocated array already holds zero in every slot. Example:
                    // (0, 5, 0) emits an assignment only for index 1.
                    if (!Helpers.IsNumeric(type.SubType.TypeCode) || array[i].ValueKind != ValueKind.Constant || !((ConstantExpression)array[i]).Value.IsIntegral || ((ConstantExpression)array[i]).Value.Int64Value != 0L)
                    {
                        ((ConstantExpression)target[0]).Value.Int32Value = i;
                        if (!EmitImplicitConversion(context, array[i], target))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the elements found at nesting level depth-1, and treats any non-array item met at
        /// a shallower level as one element. Example: with depth 2, ((1,2,3),(4,5)) gives 5.
        /// </summary>
        internal static int CountLeafElements(int level, int depth, ArrayExpression array)
        {
            int count = 0;
            if (level == depth - 1)
            {
                return array.Count;
            }
            for (int i = 0; i < array.Count; i++)
            {
                if (array[i].ValueKind == ValueKind.Array)
                {
                    count += CountLeafElements(level + 1, depth, array[i] as ArrayExpression);
                }
                else
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A static array is counted through all its dimensions, using the number of low bounds as
        /// the depth. A dynamic array counts only its top-level items.
        /// </summary>
        internal static int CountElements(ArrayExpression array)
        {
            if (array.Type.Kind == TypeKind.StaticArray)
            {
                return CountLeafElements(0, ((ArrayType)array.Type).LowBounds.Length, array);
            }
            return array.Count;
        }

        /// <summary>
        /// Tries to store a constant numeric array literal as a read-only blob created by the
        /// platform, and puts the returned handle in array.Storage. A false return only declines
        /// and records no diagnostic. Literals with fewer than 10 elements, modified arrays,
        /// element types outside codes 3 to 12, non-constant items and values that throw on access
        /// all decline.
        /// </summary>
        internal static bool TryEmitStaticBlob(EmitContext context, ArrayExpression array)
        {
            if (array.Type == null || !array.Type.IsArray || CountElements(array) < 10)
            {
                return false;
            }
            TypeReference elementType = array.Type.SubType;
            // For element type code 203 the platform must support enum blobs, plus static-array
            // enum blobs for static arrays. The bytes are then produced from the element type's
            // SubType.
            if (elementType.TypeCode == 203)
            {
                if (!context.Module.Platform.Supports(LinkKind.EnumBlob))
                {
                    return false;
                }
                elementType = elementType.SubType;
                if (array.Type.Kind == TypeKind.StaticArray && !context.Module.Platform.Supports(LinkKind.StaticArrayEnumBlob))
                {
                    return false;
                }
            }
            if (elementType == null || array.IsModified)
            {
                return false;
            }
            switch (elementType.TypeCode)
            {
                default:
                    return false;
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                    {
                        List<ExpressionNode> items;
                        // Static arrays are flattened with a null context so that shape errors
                        // decline quietly. The leaf expressions become the items, in the order
                        // CollectArrayElements visits them.
                        if (array.Type.Kind == TypeKind.StaticArray)
                        {
                            int[] lowBounds = ((ArrayType)array.Type).LowBounds;
                            int[] highBounds = ((ArrayType)array.Type).HighBounds;
                            int[] lengths = new int[((ArrayType)array.Type).ArrayDim];
                            for (int d = 0; d < lengths.Length; d++)
                            {
                                if (d >= lowBounds.Length)
                                {
                                    lengths[d] = -1;
                                }
                                else if (d >= highBounds.Length)
                                {
                                    lengths[d] = -1;
                                }
                                else
                                {
                                    lengths[d] = highBounds[d] - lowBounds[d] + 1;
                                }
                            }
                            int[] indices = new int[lengths.Length];
                            List<LocalMap> elements = new List<LocalMap>();
                            if (!CollectArrayElements(null, lengths, lowBounds, indices, elements, 0, array))
                            {
                                return false;
                            }
                            items = new List<ExpressionNode>(elements.Count);
                            for (int e = 0; e < elements.Count; e++)
                            {
                                items.Add(elements[e].Signature);
                            }
                            // The resolved extents are stored on the literal at this point. They
                            // stay set even if a non-constant item later makes the method decline.
                            array.Dimensions = lengths;
                        }
                        else
                        {
                            items = array.Items;
                        }
                        // Items are written back to back with no separators. Example: 10 Int32
                        // items give a 40-byte blob.
                        MemoryStream stream = new MemoryStream();
                        for (int i = 0; i < items.Count; i++)
                        {
                            ConstantExpression constant = items[i] as ConstantExpression;
                            if (constant == null)
                            {
                                return false;
                            }
                            byte[] bytes;
                            // Multi-byte values use BitConverter, so their bytes follow the host
                            // machine's byte order. Any exception while reading a value declines
                            // the blob instead of propagating.
                            try
                            {
                                switch (elementType.TypeCode)
                                {
                                    case 4:
                                        bytes = new byte[] { constant.Value.ByteValue };
                                        break;
                                    case 3:
                                        bytes = new byte[] { (byte)constant.Value.SByteValue };
                                        break;
                                    case 5:
                                        bytes = BitConverter.GetBytes(constant.Value.Int16Value);
                                        break;
                                    case 6:
                                        bytes = BitConverter.GetBytes(constant.Value.UInt16Value);
                                        break;
                                    case 7:
                                        bytes = BitConverter.GetBytes(constant.Value.Int32Value);
                                        break;
                                    case 8:
                                        bytes = BitConverter.GetBytes(constant.Value.UInt32Value);
                                        break;
                                    case 9:
                                        bytes = BitConverter.GetBytes(constant.Value.Int64Value);
                                        break;
                                    case 10:
                                        bytes = BitConverter.GetBytes(constant.Value.UInt64Value);
                                        break;
                                    case 11:
                                        bytes = BitConverter.GetBytes(constant.Value.SingleValue);
                                        break;
                                    case 12:
                                        bytes = BitConverter.GetBytes(constant.Value.DoubleValue);
                                        break;
                                    default:
                                        return false;
                                }
                                stream.Write(bytes, 0, bytes.Length);
                            }
                            catch
                            {
                                return false;
                            }
                        }
                        // The blob handle replaces a local index in Storage, so the
                        // element-by-element emission is not needed for this literal.
                        array.Storage = context.Module.Platform.CreateReadOnlyBlob(stream.ToArray());
                        return true;
                    }
            }
        }
    }
}
