/*
 * Wraps one method definition from the metadata model and acts as the back end's builder for it.
 * The first group of methods sets the method's name, flags, generic parameters, locals, parameters
 * and return type. The Emit methods write CIL through a writer obtained in BeginCode, so BeginCode
 * has to run before any of them. EmitOperation and EmitBranch share a small peephole step through
 * mLastOp: a comparison followed directly by a conditional branch is rewound and replaced by one
 * compare-and-branch instruction, and a repeated Not or Negate is cancelled. Most other emit calls
 * reset that state, so folding only happens across adjacent calls. Exception handlers are built by
 * pairing Begin and End calls around the try block object returned from EndTry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using App.Codegen;
using PER = BranoMex.Prirara.PERWAPI;
using Meta = BranoMex.Prirara.PERWAPI;
using Sym = CoreModel;

namespace BackEnd {
    /// <summary>
    /// One instance per method definition; it serves both as the resolved reference other nodes
    /// call through and as the builder that fills in the method's signature and body.
    /// </summary>
    internal class MethodDefinitionNode : IReference, IMethodBuilder, IStackBuilder, IResolvedNode {
        /// <summary>
        /// Underlying metadata definition; every builder call below reads or writes its flags,
        /// name, signature or code, and GetResolution hands it out to callers that need the
        /// resolved member.
        /// </summary>
        internal PER.MethodDef Method;
        /// <summary>
        /// Assembly-wide generator shared by all nodes; supplies helper methods and type
        /// resolution, the emitSymbols switch for debug data, and the StrongName mode that decides
        /// how Assigned is written and rewound.
        /// </summary>
        private AssemblyGenerator mNodes;
        /// <summary>
        /// Instruction writer created by BeginCode; it is null before that call, so every Emit
        /// method depends on BeginCode having run first.
        /// </summary>
        private Meta.CilWriter mCilWriter;
        /// <summary>
        /// Context passed to BeginCode; supplies CheckOverflow for arithmetic and receives
        /// AdjustStack calls for values pushed beyond what the caller accounted for.
        /// </summary>
        private EmitContext mContext;
        /// <summary>
        /// Created on the first AddGenericParameter call; stays null for non-generic methods, which
        /// GetGenericParameter reports by returning null.
        /// </summary>
        private List<GenericParamNode> mGenericParams;
        /// <summary>
        /// Last operation written by EmitOperation, or None after most other emits; EmitBranch uses
        /// it to know how many instructions to rewind, and EmitOperation uses it to cancel a paired
        /// Not or Negate.
        /// </summary>
        private Operation mLastOp;
        /// <summary>
        /// Parallel to mLocalTypes: element i wraps builder i, so what is set through GetLocalAt is
        /// made on the objects that CommitLocals later passes to the method.
        /// </summary>
        private LocalNode[] mLocals;
        private Meta.ParameterTypeBuilder[] mLocalTypes;
        /// <summary>
        /// Parameter nodes in declaration order, created by AddParams and handed out by GetParamAt.
        /// </summary>
        private ParameterNode[] mParams;
        /// <summary>
        /// Stack of labels marked by BeginFilter; EndFilter takes the most recent one, so nested
        /// filters are matched last in, first out.
        /// </summary>
        private ArrayList mFilterLabels;

        /// <summary>
        /// Only stores the generator and the definition; locals, parameters and the writer stay
        /// empty until AddLocals, AddParams and BeginCode are called.
        /// </summary>
        public MethodDefinitionNode(AssemblyGenerator aNodes, PER.MethodDef aMethodDef) {
            mNodes = aNodes;
            Method = aMethodDef;
        }
        #region IMethodBuilder Members
        /// <summary>
        /// Attaches the document held by a SourceDocument to the method; a null argument leaves the
        /// method unchanged, and any other IResourceWriter type fails the cast.
        /// </summary>
        public void EmitBranchTarget(IResourceWriter aDocument) {
            if (aDocument != null) {
                Method.SetDocument(((SourceDocument)aDocument).Document);
            }
        }
        /// <summary>
        /// Adds the metadata item that AssemblyGenerator.GetNamespace builds for the given info;
        /// null input is ignored.
        /// </summary>
        public void EmitTypeToken(Core.IBuildInfo aInfo) {
            if (aInfo != null) {
                Method.AddMetaData(AssemblyGenerator.GetNamespace(aInfo));
            }
        }

        /// <summary>
        /// Each call appends a new generic parameter to the method, so the order of calls fixes the
        /// indices later used by GetGenericParameter; the initial capacity of two is only a size
        /// hint.
        /// </summary>
        public IGenericParamBuilder AddGenericParameter(string aName) {
            if (mGenericParams == null) {
                mGenericParams = new List<GenericParamNode>(2);
            }
            Meta.GenericParam param = Method.AddGenericParam(aName);
            GenericParamNode result = new GenericParamNode(mNodes, param, null);
            mGenericParams.Add(result);
            return result;
        }
        /// <summary>
        /// Returns null only when no parameter was ever added; an index outside the added range
        /// throws from the list.
        /// </summary>
        public IGenericParamBuilder GetGenericParameter(int aIndex) {
            if (mGenericParams == null) {
                return null;
            }
            return mGenericParams[aIndex];
        }
        /// <summary>
        /// Returns the underlying definition so that calls, tokens and generic instantiation
        /// elsewhere can refer to this method directly.
        /// </summary>
        public Meta.MetaDataMember GetResolution() {
            return Method;
        }
        /// <summary>
        /// Clears the low four attribute bits and sets exactly one access flag, so repeated calls
        /// replace rather than combine the visibility. Public and any value not listed fall to the
        /// default branch and give Public.
        /// </summary>
        public void SetVisibility(Sym.MemberVisibility aVis) {
            int flags = (int)Method.GetAttributes() & ~0xF;
            switch (aVis) {
                case Sym.MemberVisibility.Private:
                    flags |= (int)Meta.MethodDefFlags.Private;
                    break;
                case Sym.MemberVisibility.Family:
                    flags |= (int)Meta.MethodDefFlags.Family;
                    break;
                case Sym.MemberVisibility.Assembly:
                    flags |= (int)Meta.MethodDefFlags.Assembly;
                    break;
                case Sym.MemberVisibility.FamilyOrAssembly:
                    flags |= (int)Meta.MethodDefFlags.FamORAssem;
                    break;
                case Sym.MemberVisibility.FamilyAndAssembly:
                    flags |= (int)Meta.MethodDefFlags.FamANDAssem;
                    break;
                default:
                    flags |= (int)Meta.MethodDefFlags.Public;
                    break;
            }
            Method.SetAttributes((Meta.MethodDefFlags)flags);
        }
        /// <summary>
        /// Toggles only the SpecialName bit and keeps all other attribute bits; MarkRTSpecialName
        /// and MarkFinal below follow the same read, modify, write pattern for their own bit.
        /// </summary>
        public void MarkSpecialName(bool aValue) {
            Meta.MethodDefFlags attr = Method.GetAttributes();
            if (aValue) {
                attr |= Meta.MethodDefFlags.SpecialName;
            } else {
                attr &= ~Meta.MethodDefFlags.SpecialName;
            }
            Method.SetAttributes(attr);
        }
        public void MarkRTSpecialName(bool aValue) {
            Meta.MethodDefFlags attr = Method.GetAttributes();
            if (aValue) {
                attr |= Meta.MethodDefFlags.RTSpecialName;
            } else {
                attr &= ~Meta.MethodDefFlags.RTSpecialName;
            }
            Method.SetAttributes(attr);
        }
        public void MarkFinal(bool aValue) {
            Meta.MethodDefFlags attr = Method.GetAttributes();
            if (aValue) {
                attr |= Meta.MethodDefFlags.Final;
            } else {
                attr &= ~Meta.MethodDefFlags.Final;
            }
            Method.SetAttributes(attr);
        }
        /// <summary>
        /// Renames the method and sets the flags for the three special kinds; any other value
        /// returns without touching the method. A static constructor is also forced private through
        /// SetVisibility, while an instance constructor keeps whatever visibility was set before. A
        /// finalizer is named Finalize and marked as an override, which makes it virtual and clears
        /// Abstract, NewSlot and Final.
        /// </summary>
        public void SetSpecialName(SpecialMethodType aSpecial) {
            switch (aSpecial) {
                default:
                    return;
                case SpecialMethodType.Cctor:
                    Method.Name = ".cctor";
                    Method.SetAttributes(Method.GetAttributes() | Meta.MethodDefFlags.SpecialName | Meta.MethodDefFlags.RTSpecialName);
                    SetVisibility(Sym.MemberVisibility.Private);
                    return;
                case SpecialMethodType.Ctor:
                    Method.Name = ".ctor";
                    Method.SetAttributes(Method.GetAttributes() | Meta.MethodDefFlags.SpecialName | Meta.MethodDefFlags.RTSpecialName);
                    return;
                case SpecialMethodType.Finalizer:
                    Method.Name = "Finalize";
                    SetMethodFlags(Sym.MethodFlags.Override);
                    return;
            }
        }
        /// <summary>
        /// Maps one method kind onto the virtual-related bits and clears the bits that would
        /// conflict. Abstract opens a new virtual slot and drops Final; Override reuses the
        /// inherited slot, so NewSlot is cleared; Virtual opens a new slot; any other value strips
        /// Abstract, NewSlot, Virtual and Final, leaving a plain non-virtual method.
        /// </summary>
        public void SetMethodFlags(Sym.MethodFlags aFlags) {
            Meta.MethodDefFlags attr = Method.GetAttributes();
            switch (aFlags) {
                case Sym.MethodFlags.Abstract:
                    attr &= ~Meta.MethodDefFlags.Final;
                    attr |= (Meta.MethodDefFlags.Abstract | Meta.MethodDefFlags.NewSlot | Meta.MethodDefFlags.Virtual);
                    break;
                case Sym.MethodFlags.Override:
                    attr &= ~(Meta.MethodDefFlags.Abstract | Meta.MethodDefFlags.NewSlot | Meta.MethodDefFlags.Final);
                    attr |= Meta.MethodDefFlags.Virtual;
                    break;
                case Sym.MethodFlags.Virtual:
                    attr &= ~(Meta.MethodDefFlags.Abstract | Meta.MethodDefFlags.Final);
                    attr |= (Meta.MethodDefFlags.NewSlot | Meta.MethodDefFlags.Virtual);
                    break;
                default:
                    attr &= ~(Meta.MethodDefFlags.Abstract | Meta.MethodDefFlags.NewSlot | Meta.MethodDefFlags.Virtual | Meta.MethodDefFlags.Final);
                    break;
            }
            Method.SetAttributes(attr);
        }
        /// <summary>
        /// Builds aCount placeholder locals with no type yet. The expected order is AddLocals, then
        /// configuring each local through GetLocalAt, then CommitLocals; calling AddLocals again
        /// discards the earlier nodes, and a count of zero yields empty arrays.
        /// </summary>
        public void AddLocals(int aCount) {
            mLocals = new LocalNode[aCount];
            mLocalTypes = new Meta.ParameterTypeBuilder[aCount];
            for (int i = 0; i < aCount; i++) {
                mLocalTypes[i] = new Meta.ParameterTypeBuilder(Meta.LocalFlags.None, null, null);
                mLocals[i] = new LocalNode(mNodes, mLocalTypes[i]);
            }
        }
        public ILocalBuilder GetLocalAt(int aIndex) {
            return mLocals[aIndex];
        }
        /// <summary>
        /// Hands the builder array to the method in index order, so local index i in emitted code
        /// refers to mLocalTypes[i].
        /// </summary>
        public void CommitLocals() {
            Method.AddLocals(mLocalTypes);
        }
        /// <summary>
        /// A null type stands for no return value and yields void; any other type is resolved with
        /// the same true flag used for the other signature types.
        /// </summary>
        public void SetReturnType(ITypeScope aType) {
            if (aType == null) {
                Method.SetReturnType(Meta.PrimitiveType.Void);
                return;
            }
            Method.SetReturnType(AssemblyGenerator.ResolveType(aType, true));
        }
        /// <summary>
        /// Managed clears the code-type bits, leaving IL as the implementation kind; Runtime ORs in
        /// the Runtime flag; other kinds leave the implementation flags untouched.
        /// </summary>
        public void SetImplementation(ImplementationKind aKind) {
            switch (aKind) {
                default:
                    return;
                case ImplementationKind.Managed:
                    Method.SetImplFlags(Method.GetImplFlags() & ~Meta.MethodImplFlags.CodeTypeMask);
                    return;
                case ImplementationKind.Runtime:
                    Method.SetImplFlags(Method.GetImplFlags() | Meta.MethodImplFlags.Runtime);
                    return;
            }
        }
        /// <summary>
        /// Passes completion on to the definition once the builder calls are done.
        /// </summary>
        public void Complete() {
            Method.Complete();
        }
        /// <summary>
        /// Unlike locals, the empty parameters are attached to the method at once, so later changes
        /// made through GetParamAt act on objects the method already holds. Each parameter starts
        /// with an empty name and a null type.
        /// </summary>
        public void AddParams(int aCount) {
            mParams = new ParameterNode[aCount];
            Meta.Param[] wpParams = new Meta.Param[aCount];
            for (int i = 0; i < aCount; i++) {
                wpParams[i] = new Meta.Param("", null);
                mParams[i] = new ParameterNode(mNodes, wpParams[i]);
            }
            Method.SetParams(wpParams, true);
        }
        public IParameterBuilder GetParamAt(int aIndex) {
            return mParams[aIndex];
        }
        /// <summary>
        /// Creates the method's code object on the first request and returns the existing one
        /// afterwards; this path does not set mCilWriter, which only BeginCode does.
        /// </summary>
        public object GetCilWriter() {
            if (Method.GetCode() == null) {
                Method.CreateCode();
            }
            return Method.GetCode();
        }
        public void DeclareEntryPoint() {
            Method.DeclareEntryPoint();
        }
        public void SetMaxStack(int aMaxStack) {
            Method.SetMaxStack(aMaxStack);
        }
        /// <summary>
        /// Must precede every Emit call: it stores the context and opens the writer that all later
        /// instructions go to. A second call overwrites both fields with the new context and
        /// writer.
        /// </summary>
        public void BeginCode(EmitContext aContext) {
            mContext = aContext;
            mCilWriter = Method.CreateInstructions();
        }
        /// <summary>
        /// Resolves every type argument and instantiates the method with them; the loop runs
        /// backwards but fills each slot by its own index, so argument order is kept. A new node is
        /// built on each call.
        /// </summary>
        public IReference MakeGeneric(ITypeScope[] aTypes) {
            Meta.TypeSignature[] types = new Meta.TypeSignature[aTypes.Length];
            for (int i = aTypes.Length - 1; i >= 0; i--) {
                types[i] = AssemblyGenerator.ResolveType(aTypes[i], true);
            }
            return new GenericMethodNode(mNodes, Method.MakeGenericInstance(types));
        }
        /// <summary>
        /// Returns a fresh label that is not yet placed; SetCodeGen places it later, which is how
        /// forward jumps are written.
        /// </summary>
        public object GetCodeGen() {
            return mCilWriter.NewLabel();
        }
        /// <summary>
        /// Marking a label resets mLastOp, so a comparison written before the label is never
        /// rewound by a branch written after it, which would move instructions across a jump
        /// target.
        /// </summary>
        public void SetCodeGen(object aLabel) {
            mLastOp = Operation.None;
            mCilWriter.MarkLabel((Meta.CilLabel)aLabel);
        }
        /// <summary>
        /// Creates a label already marked at the current position, suited to backward jumps such as
        /// a loop head.
        /// </summary>
        public object PopCodeGen() {
            mLastOp = Operation.None;
            return mCilWriter.NewMarkedLabel();
        }
        /// <summary>
        /// The address form pushes a managed pointer to the argument, as needed for passing it by
        /// reference; otherwise the argument's value is pushed.
        /// </summary>
        public void EmitLoadArg(int aIndex, bool aAddress) {
            mLastOp = Operation.None;
            if (aAddress) {
                mCilWriter.LoadArgAddress(aIndex);
                return;
            }
            mCilWriter.LoadArg(aIndex);
        }
        /// <summary>
        /// Pops the top of the stack into argument aIndex.
        /// </summary>
        public void EmitStoreArg(int aIndex) {
            mLastOp = Operation.None;
            mCilWriter.StoreArg(aIndex);
        }
        /// <summary>
        /// Same choice as for arguments: address form for a pointer to the local, otherwise its
        /// value.
        /// </summary>
        public void EmitLoadLocal(int aIndex, bool aAddress) {
            mLastOp = Operation.None;
            if (aAddress) {
                mCilWriter.LoadLocalAddress(aIndex);
                return;
            }
            mCilWriter.LoadLocal(aIndex);
        }
        public void EmitLdcI4(int aIndex) {
            mLastOp = Operation.None;
            mCilWriter.StoreLocal(aIndex);
        }
        /// <summary>
        /// Pushes a null reference.
        /// </summary>
        public void EmitNull() {
            mLastOp = Operation.None;
            mCilWriter.Inst(Meta.ILCode.ldnull);
        }
        /// <summary>
        /// The writer pushes the constant for true or false, which CIL represents as the integers 1
        /// and 0.
        /// </summary>
        public void EmitBoolean(bool aValue) {
            mLastOp = Operation.None;
            if (aValue) {
                mCilWriter.LoadTrue();
                return;
            }
            mCilWriter.LoadFalse();
        }
        public void EmitInt32(int aInt) {
            mLastOp = Operation.None;
            mCilWriter.PushInt(aInt);
        }
        public void EmitInt64(long aInt) {
            mLastOp = Operation.None;
            mCilWriter.PushLong(aInt);
        }
        /// <summary>
        /// Unsigned values are reinterpreted rather than converted: uint 4294967295 is pushed as
        /// int -1 with the same bit pattern, and the ulong overload below works the same way
        /// through PushLong.
        /// </summary>
        public void EmitInt32(uint aInt) {
            mLastOp = Operation.None;
            mCilWriter.PushInt((int)aInt);
        }
        public void EmitInt64(ulong aInt) {
            mLastOp = Operation.None;
            mCilWriter.PushLong((long)aInt);
        }
        /// <summary>
        /// Pushes a reference to the given string literal.
        /// </summary>
        public void EmitString(string s) {
            mLastOp = Operation.None;
            mCilWriter.PushString(s);
        }
        public void EmitDouble(double d) {
            mLastOp = Operation.None;
            mCilWriter.PushDouble(d);
        }
        public void EmitSingle(float d) {
            mLastOp = Operation.None;
            mCilWriter.PushSingle(d);
        }
        /// <summary>
        /// A char is pushed as its integer code, so 'A' becomes 65.
        /// </summary>
        public void EmitChar(char c) {
            mLastOp = Operation.None;
            mCilWriter.PushInt(c);
        }
        /// <summary>
        /// Scopes, local names and sequence points are written only when the generator emits
        /// symbols; the calls still reset mLastOp either way.
        /// </summary>
        public void OpenScope() {
            mLastOp = Operation.None;
            if (mNodes.emitSymbols) {
                mCilWriter.OpenScope();
            }
        }
        /// <summary>
        /// Binds a debug name to local aIndex inside the current scope, only when symbols are
        /// emitted.
        /// </summary>
        public void EmitDebugLocal(int aIndex, string aName) {
            mLastOp = Operation.None;
            if (mNodes.emitSymbols) {
                mCilWriter.BindLocalName(aName, aIndex);
            }
        }
        public void CloseScope() {
            mLastOp = Operation.None;
            if (mNodes.emitSymbols) {
                mCilWriter.CloseScope();
            }
        }
        /// <summary>
        /// Lines and columns are cast to uint for the writer, and the document argument must be a
        /// SourceDocument; nothing is written when symbols are off.
        /// </summary>
        public void MarkSequencePoint(int aStartLine, int aStartColumn, int aEndLine, int aEndColumn, IResourceWriter aDocument) {
            mLastOp = Operation.None;
            if (mNodes.emitSymbols) {
                mCilWriter.Line((uint)aStartLine, (uint)aStartColumn, (uint)aEndLine, (uint)aEndColumn, ((SourceDocument)aDocument).Document);
            }
        }
        /// <summary>
        /// Emits box for the resolved type after removing custom modifiers, as most type-token
        /// instructions in this class do.
        /// </summary>
        public void EmitLoadType(ITypeScope aType) {
            mLastOp = Operation.None;
            mCilWriter.TypeInst(Meta.ILTypeCode.box, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        /// <summary>
        /// unbox_any leaves the value itself on the stack, while plain unbox leaves a pointer to
        /// the boxed value.
        /// </summary>
        public void EmitUnbox(ITypeScope aType, bool aAny) {
            mLastOp = Operation.None;
            if (aAny) {
                mCilWriter.TypeInst(Meta.ILTypeCode.unbox_any, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
                return;
            }
            mCilWriter.TypeInst(Meta.ILTypeCode.unbox, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        /// <summary>
        /// Writes a branch of the given kind to aLabel. Always, Leave, the Unless kinds and
        /// IfLessOrEqualUnsigned map directly to one opcode and expect their operands already on
        /// the stack. IfFalse and IfTrue first look at mLastOp and, when the previous call wrote a
        /// comparison, rewind over it and branch on the compared operands directly. mLastOp is
        /// reset at the end whatever the kind.
        /// </summary>
        public void EmitBranch(ScopeKind aKind, object aLabel) {
            switch (aKind) {
                case ScopeKind.Always:
                    mCilWriter.Branch(Meta.ILBranchCode.br, (Meta.CilLabel)aLabel);
                    break;
                case ScopeKind.IfFalse:
                    // a comparison emitted right before is folded into the branch
                    switch (mLastOp) {
                        // Rewinds as many steps as EmitOperation wrote for Assigned: four (ldnull,
                        // ceq, push 0, ceq) in the Full strong-name mode, two (ldnull, cgt_un)
                        // otherwise, leaving the tested reference on the stack for brfalse.
                        case Operation.Assigned:
                            if (mNodes.StrongName == StrongNameKind.Full) {
                                mCilWriter.Position -= 4;
                            } else {
                                mCilWriter.Position -= 2;
                            }
                            mCilWriter.Branch(Meta.ILBranchCode.brfalse, (Meta.CilLabel)aLabel);
                            break;
                        // One step undoes clt; bge then jumps when the operands are not less,
                        // matching brfalse on the clt result. With 5 and 3 on the stack, clt would
                        // give 0 and bge 5,3 is taken.
                        case Operation.Less:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.bge, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.Greater:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.ble, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.LessUnsigned:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.bge_un, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.GreaterUnsigned:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.ble_un, (Meta.CilLabel)aLabel);
                            break;
                        // Three steps undo cgt, ldc_i4_s 0 and ceq; less-or-equal being false
                        // means greater, hence bgt.
                        case Operation.LessOrEqual:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.bgt, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.GreaterOrEqual:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.blt, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.LessOrEqualUnsigned:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.bgt_un, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.GreaterOrEqualUnsigned:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.blt_un, (Meta.CilLabel)aLabel);
                            break;
                        // Equal wrote a single ceq, so one step is undone; bne_un jumps when the
                        // values differ.
                        case Operation.Equal:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.bne_un, (Meta.CilLabel)aLabel);
                            break;
                        // NotEqual wrote ceq, ldc_i4_s 0, ceq, three steps; its being false means
                        // the values are equal, hence beq.
                        case Operation.NotEqual:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.beq, (Meta.CilLabel)aLabel);
                            break;
                        // IsNotNull wrote ldnull and cgt_un; after rewinding those two steps the
                        // reference itself is tested, and brfalse jumps when it is null.
                        case Operation.IsNotNull:
                            mCilWriter.Position -= 2;
                            mCilWriter.Branch(Meta.ILBranchCode.brfalse, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.IsNull:
                            mCilWriter.Position -= 2;
                            mCilWriter.Branch(Meta.ILBranchCode.brtrue, (Meta.CilLabel)aLabel);
                            break;
                        // Any other previous operation, including None, leaves the written code as
                        // it is and tests the value on top of the stack for zero.
                        default:
                            mCilWriter.Branch(Meta.ILBranchCode.brfalse, (Meta.CilLabel)aLabel);
                            break;
                    }
                    break;
                // Mirror of IfFalse with the same rewind counts: each folded comparison becomes
                // the branch that is taken when the comparison would yield true.
                case ScopeKind.IfTrue:
                    switch (mLastOp) {
                        case Operation.Assigned:
                            if (mNodes.StrongName == StrongNameKind.Full) {
                                mCilWriter.Position -= 4;
                            } else {
                                mCilWriter.Position -= 2;
                            }
                            mCilWriter.Branch(Meta.ILBranchCode.brtrue, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.Less:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.blt, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.Greater:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.bgt, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.LessUnsigned:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.blt_un, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.GreaterUnsigned:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.bgt_un, (Meta.CilLabel)aLabel);
                            break;
                        // With 2 and 7 on the stack, cgt would give 0 and the compare with 0 gives
                        // 1; after the rewind ble 2,7 jumps, the same outcome.
                        case Operation.LessOrEqual:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.ble, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.GreaterOrEqual:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.bge, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.LessOrEqualUnsigned:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.ble_un, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.GreaterOrEqualUnsigned:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.bge_un, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.Equal:
                            mCilWriter.Position -= 1;
                            mCilWriter.Branch(Meta.ILBranchCode.beq, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.NotEqual:
                            mCilWriter.Position -= 3;
                            mCilWriter.Branch(Meta.ILBranchCode.bne_un, (Meta.CilLabel)aLabel);
                            break;
                        case Operation.IsNotNull:
                            mCilWriter.Position -= 2;
                            mCilWriter.Branch(Meta.ILBranchCode.brtrue, (Meta.CilLabel)aLabel);
                            break;
                        // IsNull is true for a null reference, so after dropping ldnull and ceq
                        // the branch is brfalse on the reference.
                        case Operation.IsNull:
                            mCilWriter.Position -= 2;
                            mCilWriter.Branch(Meta.ILBranchCode.brfalse, (Meta.CilLabel)aLabel);
                            break;
                        default:
                            mCilWriter.Branch(Meta.ILBranchCode.brtrue, (Meta.CilLabel)aLabel);
                            break;
                    }
                    break;
                // leave is the branch form used to exit a protected region; it takes the same
                // label as any other branch.
                case ScopeKind.Leave:
                    mCilWriter.Branch(Meta.ILBranchCode.leave, (Meta.CilLabel)aLabel);
                    break;
                // These kinds never fold; they expect both operands on the stack and jump when the
                // named relation does not hold, so UnlessLess uses bge.
                case ScopeKind.UnlessLess:
                    mCilWriter.Branch(Meta.ILBranchCode.bge, (Meta.CilLabel)aLabel);
                    break;
                case ScopeKind.UnlessGreater:
                    mCilWriter.Branch(Meta.ILBranchCode.ble, (Meta.CilLabel)aLabel);
                    break;
                case ScopeKind.UnlessEqual:
                    mCilWriter.Branch(Meta.ILBranchCode.bne_un, (Meta.CilLabel)aLabel);
                    break;
                case ScopeKind.UnlessNotEqual:
                    mCilWriter.Branch(Meta.ILBranchCode.beq, (Meta.CilLabel)aLabel);
                    break;
                case ScopeKind.IfLessOrEqualUnsigned:
                    mCilWriter.Branch(Meta.ILBranchCode.ble_un, (Meta.CilLabel)aLabel);
                    break;
            }
            mLastOp = Operation.None;
        }
        /// <summary>
        /// Peels every layer of custom modifier until a plain signature remains; a null input is
        /// not a ModifiedType and comes back as null.
        /// </summary>
        private static Meta.TypeSignature StripModifiers(Meta.TypeSignature aType) {
            while (aType is Meta.ModifiedType) {
                aType = ((Meta.ModifiedType)aType).GetUnmodifiedType();
            }
            return aType;
        }
        /// <summary>
        /// isinst leaves null on the stack when the cast does not hold, whereas castclass below
        /// throws.
        /// </summary>
        public void EmitIsInst(ITypeScope aType) {
            mLastOp = Operation.None;
            mCilWriter.TypeInst(Meta.ILTypeCode.isinst, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        public void EmitCastClass(ITypeScope aType) {
            mLastOp = Operation.None;
            mCilWriter.TypeInst(Meta.ILTypeCode.castclass, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        /// <summary>
        /// Boolean shares conv_i1 with SByte and Char shares conv_u2 with UInt16; targets not
        /// listed write nothing, so the caller gets no conversion and no error.
        /// </summary>
        public void EmitConvert(ConversionTarget aTarget) {
            mLastOp = Operation.None;
            switch (aTarget) {
                default:
                    return;
                case ConversionTarget.Double:
                    mCilWriter.Inst(Meta.ILCode.conv_r8);
                    return;
                case ConversionTarget.Single:
                    mCilWriter.Inst(Meta.ILCode.conv_r4);
                    return;
                case ConversionTarget.Boolean:
                case ConversionTarget.SByte:
                    mCilWriter.Inst(Meta.ILCode.conv_i1);
                    return;
                case ConversionTarget.Byte:
                    mCilWriter.Inst(Meta.ILCode.conv_u1);
                    return;
                case ConversionTarget.Int16:
                    mCilWriter.Inst(Meta.ILCode.conv_i2);
                    return;
                case ConversionTarget.UInt16:
                case ConversionTarget.Char:
                    mCilWriter.Inst(Meta.ILCode.conv_u2);
                    return;
                case ConversionTarget.Int32:
                    mCilWriter.Inst(Meta.ILCode.conv_i4);
                    return;
                case ConversionTarget.UInt32:
                    mCilWriter.Inst(Meta.ILCode.conv_u4);
                    return;
                case ConversionTarget.Int64:
                    mCilWriter.Inst(Meta.ILCode.conv_i8);
                    return;
                case ConversionTarget.UInt64:
                    mCilWriter.Inst(Meta.ILCode.conv_u8);
                    return;
                case ConversionTarget.IntPtr:
                    mCilWriter.Inst(Meta.ILCode.conv_i);
                    return;
                case ConversionTarget.UIntPtr:
                    mCilWriter.Inst(Meta.ILCode.conv_u);
                    return;
            }
        }
        /// <summary>
        /// Makes sure the generator's generic helper exists, instantiates it over the given generic
        /// instance and emits a call to the resolved method.
        /// </summary>
        public void EmitGenericHelperCall(Sym.TypeReference aType) {
            mLastOp = Operation.None;
            Sym.GenericInstance instance = aType as Sym.GenericInstance;
            mNodes.EnsureGenericHelper();
            mCilWriter.MethInst(Meta.ILMethodRefCode.call, (mNodes.Generics.Instantiate(instance, mNodes.GenericHelper) as IResolvedNode).GetResolution() as Meta.AttributeConstructorRef);
        }
        /// <summary>
        /// Writes the CIL for one operation and records it in mLastOp at the end, which is what
        /// lets EmitBranch fold comparisons and lets a following Not or Negate cancel this one.
        /// Operations not listed write nothing but are still recorded.
        /// </summary>
        public void EmitOperation(Operation aOp) {
            switch (aOp) {
                case Operation.Volatile:
                    mCilWriter.Inst(Meta.ILCode.@volatile);
                    break;
                case Operation.Nop:
                    mCilWriter.Inst(Meta.ILCode.nop);
                    break;
                // Pushes the constant 1 as the constructor argument and creates the helper object;
                // the AdjustStack pair tells the context about that argument before newobj
                // consumes it.
                case Operation.NewHelperObject:
                    mNodes.EnsureHelperCtor();
                    mCilWriter.PushInt(1);
                    mContext.AdjustStack(1);
                    mCilWriter.MethInst(Meta.ILMethodRefCode.newobj, mNodes.GetAttributeTypeRef(mNodes.HelperCtor));
                    mContext.AdjustStack(-1);
                    break;
                case Operation.Return:
                    mCilWriter.Inst(Meta.ILCode.ret);
                    break;
                case Operation.Pop:
                    mCilWriter.Inst(Meta.ILCode.pop);
                    break;
                // Checked arithmetic follows the context's CheckOverflow setting; the Wrapped
                // forms below ignore it and never trap.
                case Operation.Add:
                    if (mContext.CheckOverflow) {
                        mCilWriter.Inst(Meta.ILCode.add_ovf);
                    } else {
                        mCilWriter.Inst(Meta.ILCode.add);
                    }
                    break;
                case Operation.Subtract:
                    if (mContext.CheckOverflow) {
                        mCilWriter.Inst(Meta.ILCode.sub_ovf);
                    } else {
                        mCilWriter.Inst(Meta.ILCode.sub);
                    }
                    break;
                case Operation.Multiply:
                    if (mContext.CheckOverflow) {
                        mCilWriter.Inst(Meta.ILCode.mul_ovf);
                    } else {
                        mCilWriter.Inst(Meta.ILCode.mul);
                    }
                    break;
                case Operation.AddWrapped:
                    mCilWriter.Inst(Meta.ILCode.add);
                    break;
                case Operation.DivideWrapped:
                    mCilWriter.Inst(Meta.ILCode.div);
                    break;
                case Operation.SubtractWrapped:
                    mCilWriter.Inst(Meta.ILCode.sub);
                    break;
                case Operation.MultiplyWrapped:
                    mCilWriter.Inst(Meta.ILCode.mul);
                    break;
                // Unsigned forms trap on unsigned overflow only when checking is on; unchecked
                // they share add, sub and mul with signed code, because the result bits are the
                // same.
                case Operation.AddUnsigned:
                    if (mContext.CheckOverflow) {
                        mCilWriter.Inst(Meta.ILCode.add_ovf_un);
                    } else {
                        mCilWriter.Inst(Meta.ILCode.add);
                    }
                    break;
                case Operation.SubtractUnsigned:
                    if (mContext.CheckOverflow) {
                        mCilWriter.Inst(Meta.ILCode.sub_ovf_un);
                    } else {
                        mCilWriter.Inst(Meta.ILCode.sub);
                    }
                    break;
                case Operation.MultiplyUnsigned:
                    if (mContext.CheckOverflow) {
                        mCilWriter.Inst(Meta.ILCode.mul_ovf_un);
                    } else {
                        mCilWriter.Inst(Meta.ILCode.mul);
                    }
                    break;
                case Operation.Divide:
                    mCilWriter.Inst(Meta.ILCode.div);
                    break;
                case Operation.Remainder:
                    mCilWriter.Inst(Meta.ILCode.rem);
                    break;
                case Operation.Less:
                    mCilWriter.Inst(Meta.ILCode.clt);
                    break;
                case Operation.Greater:
                    mCilWriter.Inst(Meta.ILCode.cgt);
                    break;
                case Operation.LessUnsigned:
                    mCilWriter.Inst(Meta.ILCode.clt_un);
                    break;
                case Operation.GreaterUnsigned:
                    mCilWriter.Inst(Meta.ILCode.cgt_un);
                    break;
                // No single CIL instruction computes less-or-equal, so it is written as
                // not-greater: cgt, then a compare with 0. For 4 and 4, cgt gives 0 and the
                // compare gives 1. EmitBranch rewinds exactly these three instructions.
                case Operation.LessOrEqual:
                    mCilWriter.Inst(Meta.ILCode.cgt);
                    mCilWriter.IntInst(Meta.ILIndexedCode.ldc_i4_s, 0);
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    break;
                case Operation.GreaterOrEqual:
                    mCilWriter.Inst(Meta.ILCode.clt);
                    mCilWriter.IntInst(Meta.ILIndexedCode.ldc_i4_s, 0);
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    break;
                case Operation.LessOrEqualUnsigned:
                    mCilWriter.Inst(Meta.ILCode.cgt_un);
                    mCilWriter.IntInst(Meta.ILIndexedCode.ldc_i4_s, 0);
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    break;
                case Operation.GreaterOrEqualUnsigned:
                    mCilWriter.Inst(Meta.ILCode.clt_un);
                    mCilWriter.IntInst(Meta.ILIndexedCode.ldc_i4_s, 0);
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    break;
                case Operation.Equal:
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    break;
                // NotEqual is ceq inverted in the same three-instruction way.
                case Operation.NotEqual:
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    mCilWriter.IntInst(Meta.ILIndexedCode.ldc_i4_s, 0);
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    break;
                case Operation.DivideUnsigned:
                    mCilWriter.Inst(Meta.ILCode.div_un);
                    break;
                case Operation.RemainderUnsigned:
                    mCilWriter.Inst(Meta.ILCode.rem_un);
                    break;
                case Operation.And:
                    mCilWriter.Inst(Meta.ILCode.and);
                    break;
                case Operation.Or:
                    mCilWriter.Inst(Meta.ILCode.or);
                    break;
                case Operation.Xor:
                    mCilWriter.Inst(Meta.ILCode.xor);
                    break;
                case Operation.ShiftLeft:
                    mCilWriter.Inst(Meta.ILCode.shl);
                    break;
                case Operation.ShiftRight:
                    mCilWriter.Inst(Meta.ILCode.shr);
                    break;
                case Operation.ShiftRightUnsigned:
                    mCilWriter.Inst(Meta.ILCode.shr_un);
                    break;
                // A reference compared unsigned-greater than null is non-null, so this leaves 1
                // for a non-null value and 0 for null; IsNull uses ceq against null instead.
                case Operation.IsNotNull:
                    mCilWriter.Inst(Meta.ILCode.ldnull);
                    mCilWriter.Inst(Meta.ILCode.cgt_un);
                    break;
                case Operation.IsNull:
                    mCilWriter.Inst(Meta.ILCode.ldnull);
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    break;
                case Operation.Rethrow:
                    mCilWriter.Inst(Meta.ILCode.rethrow);
                    break;
                case Operation.Throw:
                    mCilWriter.Inst(Meta.ILCode.@throw);
                    break;
                case Operation.Dup:
                    mCilWriter.Inst(Meta.ILCode.dup);
                    break;
                // Turns 0 into 1 and any non-zero value into 0 by comparing with zero; the
                // AdjustStack pair accounts for the temporary zero.
                case Operation.LogicalNot:
                    mContext.AdjustStack(1);
                    mCilWriter.IntInst(Meta.ILIndexedCode.ldc_i4_s, 0);
                    mCilWriter.Inst(Meta.ILCode.ceq);
                    mContext.AdjustStack(-1);
                    break;
                case Operation.Not:
                    // two consecutive nots cancel out
                    if (mLastOp == Operation.Not) {
                        mCilWriter.Position -= 1;
                        aOp = Operation.None;
                    } else {
                        mCilWriter.Inst(Meta.ILCode.not);
                    }
                    break;
                case Operation.Negate:
                    // Same cancelling for neg, since negating twice gives back the original value;
                    // the earlier neg is rewound and nothing is written.
                    if (mLastOp == Operation.Negate) {
                        mCilWriter.Position -= 1;
                        aOp = Operation.None;
                    } else {
                        mCilWriter.Inst(Meta.ILCode.neg);
                    }
                    break;
                // Tests that the value on the stack is a non-null reference, leaving 1 or 0. In
                // Full strong-name mode it writes (x == null) == 0 in four instructions, otherwise
                // x greater than null unsigned in two; EmitBranch depends on these counts when it
                // rewinds.
                case Operation.Assigned:
                    if (mNodes.StrongName == StrongNameKind.Full) {
                        mContext.AdjustStack(1);
                        mContext.AdjustStack(-1);
                        mCilWriter.Inst(Meta.ILCode.ldnull);
                        mCilWriter.Inst(Meta.ILCode.ceq);
                        mCilWriter.PushInt(0);
                        mCilWriter.Inst(Meta.ILCode.ceq);
                    } else {
                        mContext.AdjustStack(1);
                        mContext.AdjustStack(-1);
                        mCilWriter.Inst(Meta.ILCode.ldnull);
                        mCilWriter.Inst(Meta.ILCode.cgt_un);
                    }
                    break;
            }
            mLastOp = aOp;
        }
        /// <summary>
        /// Opens the protected region; EndTry closes it and returns the try block object that every
        /// handler Begin and End call for this region must receive.
        /// </summary>
        public void BeginTry() {
            mLastOp = Operation.None;
            mCilWriter.StartBlock();
        }
        public object EndTry() {
            mLastOp = Operation.None;
            return mCilWriter.EndTryBlock();
        }
        /// <summary>
        /// Only the handler's start is opened here; the try block is used by EndFinally, which
        /// attaches the handler to it.
        /// </summary>
        public void BeginFinally(object aTryBlock) {
            mLastOp = Operation.None;
            mCilWriter.StartBlock();
        }
        /// <summary>
        /// endfinally has to end the handler, so it is written before the block is closed and bound
        /// to its try block.
        /// </summary>
        public void EndFinally(object aTryBlock) {
            mLastOp = Operation.None;
            mCilWriter.Inst(Meta.ILCode.endfinally);
            mCilWriter.EndFinallyBlock((Meta.TryBlock)aTryBlock);
        }
        public void BeginCatch(object aTryBlock, ITypeScope aType) {
            mLastOp = Operation.None;
            mCilWriter.StartBlock();
        }
        /// <summary>
        /// The caught type is resolved with false instead of the true used elsewhere and passed as
        /// a metadata item, binding this catch handler to the try block.
        /// </summary>
        public void EndCatch(object aTryBlock, ITypeScope aType) {
            mLastOp = Operation.None;
            mCilWriter.EndCatchBlock(AssemblyGenerator.ResolveType(aType, false) as PER.MetaDataItem, (Meta.TryBlock)aTryBlock);
        }
        /// <summary>
        /// A filter starts with a label marked at the current position rather than a block; the
        /// label is stacked so EndFilter can return it.
        /// </summary>
        public void BeginFilter(object aTryBlock) {
            mLastOp = Operation.None;
            if (mFilterLabels == null) {
                mFilterLabels = new ArrayList();
            }
            mFilterLabels.Add(mCilWriter.NewMarkedLabel());
        }
        /// <summary>
        /// Writes endfilter and takes the newest filter label; the caller must pass that label to
        /// EndFilterHandler, which uses it as the filter start for the handler.
        /// </summary>
        public object EndFilter(object aTryBlock) {
            mLastOp = Operation.None;
            mCilWriter.Inst(Meta.ILCode.endfilter);
            object label = mFilterLabels[mFilterLabels.Count - 1];
            mFilterLabels.Remove(label);
            return label;
        }
        public void BeginFilterHandler(object aTryBlock) {
            mLastOp = Operation.None;
            mCilWriter.StartBlock();
        }
        /// <summary>
        /// Closes the handler that follows the filter and binds both filter label and handler to
        /// the try block.
        /// </summary>
        public void EndFilterHandler(object aTryBlock, object aFilterLabel) {
            mLastOp = Operation.None;
            mCilWriter.EndFilterBlock((Meta.CilLabel)aFilterLabel, (Meta.TryBlock)aTryBlock);
        }
        /// <summary>
        /// Picks the ldind variant from the type code. Code 203 is first replaced by the underlying
        /// type's code, and if that type again reports 203 the ldind_i4 case handles it. Codes not
        /// listed load value types with ldobj and anything else as an object reference.
        /// </summary>
        public void EmitLoadIndirect(ITypeScope aType) {
            mLastOp = Operation.None;
            if (aType.GetTypeCode() == 203) {
                aType = aType.GetUnderlyingType();
            }
            switch (aType.GetTypeCode()) {
                case 1:
                case 4:
                    mCilWriter.Inst(Meta.ILCode.ldind_u1);
                    return;
                case 3:
                    mCilWriter.Inst(Meta.ILCode.ldind_i1);
                    return;
                case 6:
                    mCilWriter.Inst(Meta.ILCode.ldind_u2);
                    return;
                case 2:
                case 5:
                    mCilWriter.Inst(Meta.ILCode.ldind_i2);
                    return;
                case 8:
                    mCilWriter.Inst(Meta.ILCode.ldind_u4);
                    return;
                case 7:
                case 203:
                    mCilWriter.Inst(Meta.ILCode.ldind_i4);
                    return;
                case 9:
                case 10:
                    mCilWriter.Inst(Meta.ILCode.ldind_i8);
                    return;
                case 11:
                    mCilWriter.Inst(Meta.ILCode.ldind_r4);
                    return;
                case 12:
                    mCilWriter.Inst(Meta.ILCode.ldind_r8);
                    return;
                case 15:
                case 16:
                    mCilWriter.Inst(Meta.ILCode.ldind_i);
                    return;
                default:
                    if (aType.IsValueType()) {
                        mCilWriter.TypeInst(Meta.ILTypeCode.ldobj, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
                        return;
                    }
                    mCilWriter.Inst(Meta.ILCode.ldind_ref);
                    return;
            }
        }
        /// <summary>
        /// refanyval takes the address out of a typed reference after checking it holds aType;
        /// mkrefany below builds such a reference from an address and a type.
        /// </summary>
        public void EmitRefAnyVal(ITypeScope aType) {
            mCilWriter.TypeInst(Meta.ILTypeCode.refanyval, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        public void EmitMkRefAny(ITypeScope aType) {
            mCilWriter.TypeInst(Meta.ILTypeCode.mkrefany, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        /// <summary>
        /// CIL has no unsigned stind forms, so codes that EmitLoadIndirect splits between signed
        /// and unsigned loads are grouped here, for example 1, 3 and 4 all use stind_i1; the 203
        /// redirection and the value-type fallback match the load side.
        /// </summary>
        public void EmitStoreIndirect(ITypeScope aType) {
            mLastOp = Operation.None;
            if (aType.GetTypeCode() == 203) {
                aType = aType.GetUnderlyingType();
            }
            switch (aType.GetTypeCode()) {
                case 1:
                case 3:
                case 4:
                    mCilWriter.Inst(Meta.ILCode.stind_i1);
                    return;
                case 2:
                case 5:
                case 6:
                    mCilWriter.Inst(Meta.ILCode.stind_i2);
                    return;
                case 7:
                case 8:
                case 203:
                    mCilWriter.Inst(Meta.ILCode.stind_i4);
                    return;
                case 9:
                case 10:
                    mCilWriter.Inst(Meta.ILCode.stind_i8);
                    return;
                case 11:
                    mCilWriter.Inst(Meta.ILCode.stind_r4);
                    return;
                case 12:
                    mCilWriter.Inst(Meta.ILCode.stind_r8);
                    return;
                case 15:
                case 16:
                    mCilWriter.Inst(Meta.ILCode.stind_i);
                    return;
                default:
                    if (aType.IsValueType()) {
                        mCilWriter.TypeInst(Meta.ILTypeCode.stobj, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
                        return;
                    }
                    mCilWriter.Inst(Meta.ILCode.stind_ref);
                    return;
            }
        }
        /// <summary>
        /// ldtoken pushes the type's runtime handle and the method supplied by
        /// GetTypeFromHandleMethod converts it; the AdjustStack pair reports one transient extra
        /// slot.
        /// </summary>
        public void EmitTypeOf(ITypeScope aType) {
            mLastOp = Operation.None;
            mContext.AdjustStack(1);
            mContext.AdjustStack(-1);
            mCilWriter.TypeInst(Meta.ILTypeCode.ldtoken, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
            mCilWriter.MethInst(Meta.ILMethodRefCode.call, mNodes.GetAttributeTypeRef(mNodes.GetTypeFromHandleMethod()));
        }
        /// <summary>
        /// Loads the method token, then also the declaring type's token when the handle helper
        /// takes two parameters, so the pushed arguments match whichever helper the generator
        /// supplies. The result is cast to the generator's MethodInfo type definition.
        /// </summary>
        public void EmitMethodOf(ITypeScope aType, IReference aMethod) {
            mLastOp = Operation.None;
            mContext.AdjustStack(1);
            mContext.AdjustStack(-1);
            mCilWriter.MethInst(Meta.ILMethodRefCode.ldtoken, ((IResolvedNode)aMethod).GetResolution() as Meta.AttributeConstructorRef);
            Meta.AttributeConstructorRef helper = mNodes.GetAttributeTypeRef(mNodes.GetMethodFromHandleMethod());
            if (helper.GetParams().Length == 2) {
                mCilWriter.TypeInst(Meta.ILTypeCode.ldtoken, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
            }
            mCilWriter.MethInst(Meta.ILMethodRefCode.call, helper);
            mCilWriter.TypeInst(Meta.ILTypeCode.castclass, mNodes.ResolveType(mNodes.Validator.FMethodInfoTypeDef, true));
        }
        /// <summary>
        /// Same sequence as EmitMethodOf for a constructor, cast to the ConstructorInfo type
        /// definition instead.
        /// </summary>
        public void EmitConstructorOf(ITypeScope aType, IReference aMethod) {
            mLastOp = Operation.None;
            mContext.AdjustStack(1);
            mContext.AdjustStack(-1);
            mCilWriter.MethInst(Meta.ILMethodRefCode.ldtoken, ((IResolvedNode)aMethod).GetResolution() as Meta.AttributeConstructorRef);
            Meta.AttributeConstructorRef helper = mNodes.GetAttributeTypeRef(mNodes.GetMethodFromHandleMethod());
            if (helper.GetParams().Length == 2) {
                mCilWriter.TypeInst(Meta.ILTypeCode.ldtoken, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
            }
            mCilWriter.MethInst(Meta.ILMethodRefCode.call, helper);
            mCilWriter.TypeInst(Meta.ILTypeCode.castclass, mNodes.ResolveType(mNodes.Validator.FConstructorInfoTypeDef, true));
        }
        /// <summary>
        /// Same token-and-helper sequence for a field, with no cast after the call.
        /// </summary>
        public void EmitFieldOf(ITypeScope aType, IMemberReference aField) {
            mLastOp = Operation.None;
            mContext.AdjustStack(1);
            mContext.AdjustStack(-1);
            mCilWriter.FieldInst(Meta.ILFieldCode.ldtoken, ((IResolvedNode)aField).GetResolution() as Meta.FieldRef);
            Meta.AttributeConstructorRef helper = mNodes.GetAttributeTypeRef(mNodes.GetFieldFromHandleMethod());
            if (helper.GetParams().Length == 2) {
                mCilWriter.TypeInst(Meta.ILTypeCode.ldtoken, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
            }
            mCilWriter.MethInst(Meta.ILMethodRefCode.call, helper);
        }
        /// <summary>
        /// Pushes the size in bytes of the resolved type as an int.
        /// </summary>
        public void EmitSizeOf(ITypeScope aType) {
            mLastOp = Operation.None;
            mCilWriter.TypeInst(Meta.ILTypeCode.@sizeof, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        /// <summary>
        /// Only Call, NewObject and CallVirtual write an instruction; other kinds return with
        /// nothing emitted.
        /// </summary>
        public void EmitCall(RefKind aKind, IReference aMethod) {
            mLastOp = Operation.None;
            switch (aKind) {
                default:
                    return;
                case RefKind.Call:
                    mCilWriter.MethInst(Meta.ILMethodRefCode.call, (aMethod as IResolvedNode).GetResolution() as Meta.AttributeConstructorRef);
                    return;
                case RefKind.NewObject:
                    mCilWriter.MethInst(Meta.ILMethodRefCode.newobj, (aMethod as IResolvedNode).GetResolution() as Meta.AttributeConstructorRef);
                    return;
                case RefKind.CallVirtual:
                    mCilWriter.MethInst(Meta.ILMethodRefCode.callvirt, (aMethod as IResolvedNode).GetResolution() as Meta.AttributeConstructorRef);
                    return;
            }
        }
        /// <summary>
        /// The constrained prefix is written with the resolved type unstripped and must be directly
        /// followed by the callvirt it qualifies, as it is here.
        /// </summary>
        public void EmitConstrainedCall(ITypeScope aType, IReference aMethod) {
            mCilWriter.TypeInst(Meta.ILTypeCode.constrained, AssemblyGenerator.ResolveType(aType, true));
            mCilWriter.MethInst(Meta.ILMethodRefCode.callvirt, (aMethod as IResolvedNode).GetResolution() as Meta.AttributeConstructorRef);
        }
        /// <summary>
        /// Zero-initializes the value whose address is on the stack.
        /// </summary>
        public void EmitInitObj(ITypeScope aType) {
            mLastOp = Operation.None;
            mCilWriter.TypeInst(Meta.ILTypeCode.initobj, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        /// <summary>
        /// Pops the element count and pushes a new single-dimension array of the resolved element
        /// type.
        /// </summary>
        public void EmitNewArray(ITypeScope aType) {
            mLastOp = Operation.None;
            mCilWriter.TypeInst(Meta.ILTypeCode.newarr, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
        }
        /// <summary>
        /// The address form returns before the type-code switch, so it uses ldelema for every
        /// element type.
        /// </summary>
        public void EmitLoadElement(ITypeScope aType, bool aAddress) {
            mLastOp = Operation.None;
            if (aAddress) {
                mCilWriter.TypeInst(Meta.ILTypeCode.ldelema, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
                return;
            }
            if (aType.GetTypeCode() == 203) {
                aType = aType.GetUnderlyingType();
            }
            switch (aType.GetTypeCode()) {
                case 1:
                case 4:
                    mCilWriter.Inst(Meta.ILCode.ldelem_u1);
                    return;
                case 3:
                    mCilWriter.Inst(Meta.ILCode.ldelem_i1);
                    return;
                case 6:
                    mCilWriter.Inst(Meta.ILCode.ldelem_u2);
                    return;
                case 2:
                case 5:
                    mCilWriter.Inst(Meta.ILCode.ldelem_i2);
                    return;
                case 8:
                    mCilWriter.Inst(Meta.ILCode.ldelem_u4);
                    return;
                case 7:
                case 203:
                    mCilWriter.Inst(Meta.ILCode.ldelem_i4);
                    return;
                case 9:
                case 10:
                    mCilWriter.Inst(Meta.ILCode.ldelem_i8);
                    return;
                case 11:
                    mCilWriter.Inst(Meta.ILCode.ldelem_r4);
                    return;
                case 12:
                    mCilWriter.Inst(Meta.ILCode.ldelem_r8);
                    return;
                case 15:
                case 16:
                    mCilWriter.Inst(Meta.ILCode.ldelem_i);
                    return;
                default:
                    // Value types with no dedicated code: a generic parameter uses ldelem with the
                    // type as resolved, and other value types are loaded through ldelema then
                    // ldobj, two instructions instead of one.
                    if (aType.IsValueType()) {
                        if (aType is Sym.GenericParameterSymbol) {
                            mCilWriter.TypeInst(Meta.ILTypeCode.ldelem, AssemblyGenerator.ResolveType(aType, true));
                            return;
                        }
                        mCilWriter.TypeInst(Meta.ILTypeCode.ldelema, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
                        mCilWriter.TypeInst(Meta.ILTypeCode.ldobj, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
                        return;
                    }
                    mCilWriter.Inst(Meta.ILCode.ldelem_ref);
                    return;
            }
        }
        /// <summary>
        /// Mirrors EmitStoreIndirect's grouping with the stelem opcodes; value types fall back to
        /// stobj and all others to stelem_ref.
        /// </summary>
        public void EmitStoreElement(ITypeScope aType) {
            mLastOp = Operation.None;
            if (aType.GetTypeCode() == 203) {
                aType = aType.GetUnderlyingType();
            }
            switch (aType.GetTypeCode()) {
                case 1:
                case 3:
                case 4:
                    mCilWriter.Inst(Meta.ILCode.stelem_i1);
                    return;
                case 2:
                case 5:
                case 6:
                    mCilWriter.Inst(Meta.ILCode.stelem_i2);
                    return;
                case 7:
                case 8:
                case 203:
                    mCilWriter.Inst(Meta.ILCode.stelem_i4);
                    return;
                case 9:
                case 10:
                    mCilWriter.Inst(Meta.ILCode.stelem_i8);
                    return;
                case 11:
                    mCilWriter.Inst(Meta.ILCode.stelem_r4);
                    return;
                case 12:
                    mCilWriter.Inst(Meta.ILCode.stelem_r8);
                    return;
                case 15:
                case 16:
                    mCilWriter.Inst(Meta.ILCode.stelem_i);
                    return;
                default:
                    if (aType.IsValueType()) {
                        mCilWriter.TypeInst(Meta.ILTypeCode.stobj, StripModifiers(AssemblyGenerator.ResolveType(aType, true)));
                        return;
                    }
                    mCilWriter.Inst(Meta.ILCode.stelem_ref);
                    return;
            }
        }
        /// <summary>
        /// The virtual form duplicates the object before ldvirtftn consumes one copy, leaving the
        /// object and the function pointer, the pair a delegate constructor takes.
        /// </summary>
        public void EmitLoadFunction(IReference aMethod, bool aVirtual) {
            mLastOp = Operation.None;
            if (aVirtual) {
                mCilWriter.Inst(Meta.ILCode.dup);
                mCilWriter.MethInst(Meta.ILMethodRefCode.ldvirtftn, (aMethod as IResolvedNode).GetResolution() as Meta.AttributeConstructorRef);
                return;
            }
            mCilWriter.MethInst(Meta.ILMethodRefCode.ldftn, (aMethod as IResolvedNode).GetResolution() as Meta.AttributeConstructorRef);
        }
        /// <summary>
        /// Duplicates the array on the stack so one copy survives the call, then loads the token of
        /// the given field and calls the generator's array-initializing method with the copy and
        /// the token.
        /// </summary>
        public void EmitInitializeArray(ITypeScope aType, object aField) {
            mLastOp = Operation.None;
            mCilWriter.Inst(Meta.ILCode.dup);
            mContext.AdjustStack(1);
            mCilWriter.FieldInst(Meta.ILFieldCode.ldtoken, (Meta.FieldDef)aField);
            mCilWriter.MethInst(Meta.ILMethodRefCode.call, mNodes.GetAttributeTypeRef(mNodes.InitializeArrayMethod()));
            mContext.AdjustStack(-3);
        }
        /// <summary>
        /// The address form yields a pointer to the instance field, the other form its value; both
        /// expect the object on the stack.
        /// </summary>
        public void EmitLoadField(IMemberReference aField, bool aAddress) {
            mLastOp = Operation.None;
            Meta.FieldRef field = (aField as IResolvedNode).GetResolution() as Meta.FieldRef;
            if (aAddress) {
                mCilWriter.FieldInst(Meta.ILFieldCode.ldflda, field);
                return;
            }
            mCilWriter.FieldInst(Meta.ILFieldCode.ldfld, field);
        }
        /// <summary>
        /// Static counterpart: no object is needed on the stack.
        /// </summary>
        public void EmitLoadStaticField(IMemberReference aField, bool aAddress) {
            mLastOp = Operation.None;
            Meta.FieldRef field = (aField as IResolvedNode).GetResolution() as Meta.FieldRef;
            if (aAddress) {
                mCilWriter.FieldInst(Meta.ILFieldCode.ldsflda, field);
                return;
            }
            mCilWriter.FieldInst(Meta.ILFieldCode.ldsfld, field);
        }
        /// <summary>
        /// Pops the value and the object and stores into the instance field.
        /// </summary>
        public void EmitStoreField(IMemberReference aField) {
            mLastOp = Operation.None;
            Meta.FieldRef field = (aField as IResolvedNode).GetResolution() as Meta.FieldRef;
            mCilWriter.FieldInst(Meta.ILFieldCode.stfld, field);
        }
        public void EmitStoreStaticField(IMemberReference aField) {
            mLastOp = Operation.None;
            Meta.FieldRef field = (aField as IResolvedNode).GetResolution() as Meta.FieldRef;
            mCilWriter.FieldInst(Meta.ILFieldCode.stsfld, field);
        }
        /// <summary>
        /// Writes a switch with one target per entry in aLabels: a stack value of i jumps to entry
        /// i and any other value falls through. An empty array writes a switch with no targets.
        /// </summary>
        public void EmitArgList(object[] aLabels) {
            mLastOp = Operation.None;
            Meta.CilLabel[] labels = new Meta.CilLabel[aLabels.Length];
            for (int i = labels.Length - 1; i >= 0; i--) {
                labels[i] = (Meta.CilLabel)aLabels[i];
            }
            mCilWriter.Switch(labels);
        }
        /// <summary>
        /// Resolves the type first when it has no payload, so the definition is present before it
        /// is read. With no definition or no fields it writes nothing; otherwise it takes the
        /// address of the first field and converts it to an unmanaged pointer with conv_u.
        /// </summary>
        public void EmitFixedBufferAddress(Sym.TypeReference aType) {
            mLastOp = Operation.None;
            if (aType.Payload == null) {
                mNodes.ResolveType(aType, true);
            }
            Meta.ClassDef definition = (aType.Payload as TypeDefinitionHandle).Definition;
            if (definition == null || definition.GetFields() == null) {
                return;
            }
            mCilWriter.FieldInst(Meta.ILFieldCode.ldflda, definition.GetFields()[0] as Meta.FieldRef);
            mCilWriter.Inst(Meta.ILCode.conv_u);
        }
        #endregion
    }
}
