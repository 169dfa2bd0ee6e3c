// Stand-in for the instruction buffer of BranoMex.Prirara.PERWAPI, the PE-writer library 010's
// output side is written against (outside code no registry serves). Compiled into 010_part. Only
// the members 010 calls; the instruction codes are 010's own ILCode, ILBranchCode... enums
// (BranoMex/Prirara/PERWAPI/MetadataEnums.cs), whose values are the ECMA-335 opcodes. Instructions are kept in order until
// the method is completed, then turned into a Mono.Cecil method body (labels, exception blocks,
// argument and local slots resolved there).
using System;
using System.Collections.Generic;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace BranoMex.Prirara.PERWAPI
{
    /// <summary>
    /// A branch target. It points at the instruction written next after MarkLabel.
    /// </summary>
    public class CilLabel
    {
        internal int Position = -1;
    }

    /// <summary>
    /// The protected range of a try block: from its StartBlock up to its EndTryBlock.
    /// </summary>
    public class TryBlock
    {
        internal readonly int Start;
        internal readonly int End;

        internal TryBlock(int start, int end)
        {
            this.Start = start;
            this.End = end;
        }
    }

    public class CilWriter
    {
        private sealed class Pending
        {
            internal OpCode Code;
            internal object Operand;
        }

        private sealed class Handler
        {
            internal ExceptionHandlerType Kind;
            internal TryBlock Block;
            internal int Start;
            internal int End;
            internal CilLabel FilterStart;
            internal BranoMex.Prirara.PERWAPI.MetaDataItem CatchType;
        }

        private sealed class PendingLine
        {
            internal int Position;
            internal BranoMex.Prirara.PERWAPI.SourceFile File;
            internal int StartLine;
            internal int StartColumn;
            internal int EndLine;
            internal int EndColumn;
        }

        private sealed class ArgSlot
        {
            internal int Index;
        }

        private sealed class LocalSlot
        {
            internal int Index;
        }

        private static readonly Dictionary<int, OpCode> codes = new Dictionary<int, OpCode>();

        private readonly List<Pending> instructions = new List<Pending>();
        private readonly List<Handler> handlers = new List<Handler>();
        private readonly Stack<int> blockStarts = new Stack<int>();
        private readonly Dictionary<int, string> localNames = new Dictionary<int, string>();
        private readonly List<PendingLine> lines = new List<PendingLine>();
        private int scopeDepth;

        static CilWriter()
        {
            foreach (FieldInfo field in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                OpCode code = (OpCode) field.GetValue(null);
                codes[(ushort) code.Value] = code;
            }
        }

        private static OpCode Code(int value)
        {
            return codes[value];
        }

        private void Add(OpCode code, object operand)
        {
            Pending item = new Pending();
            item.Code = code;
            item.Operand = operand;
            this.instructions.Add(item);
        }

        /// <summary>
        /// Counts instructions. Setting it lower drops the instructions written since, so that
        /// they can be replaced.
        /// </summary>
        public int Position
        {
            get { return this.instructions.Count; }
            set { this.instructions.RemoveRange(value, this.instructions.Count - value); }
        }

        public void Inst(ILCode op)
        {
            this.Add(Code((int) op), null);
        }

        /// <summary>
        /// The operand is an 8-bit constant for ldc.i4.s (0x1F), a 32-bit one for ldc.i4 (0x20),
        /// an alignment for unaligned. (0xFE12), an argument slot for ldarg/ldarga/starg (0x0E-0x10,
        /// 0xFE09-0xFE0B) and a local slot otherwise.
        /// </summary>
        public void IntInst(ILIndexedCode op, int value)
        {
            int code = (int) op;
            switch (code)
            {
                case 0x1F:
                    this.Add(Code(code), (sbyte) value);
                    break;
                case 0x20:
                    this.Add(Code(code), value);
                    break;
                case 0xFE12:
                    this.Add(Code(code), (byte) value);
                    break;
                case 0x0E:
                case 0x0F:
                case 0x10:
                case 0xFE09:
                case 0xFE0A:
                case 0xFE0B:
                    this.Add(Code(code), new ArgSlot { Index = value });
                    break;
                default:
                    this.Add(Code(code), new LocalSlot { Index = value });
                    break;
            }
        }

        public void FieldInst(ILFieldCode op, FieldRef field)
        {
            this.Add(Code((int) op), field);
        }

        public void MethInst(ILMethodRefCode op, AttributeConstructorRef method)
        {
            this.Add(Code((int) op), method);
        }

        public void TypeInst(ILTypeCode op, TypeSignature type)
        {
            this.Add(Code((int) op), type);
        }

        public void Branch(ILBranchCode op, CilLabel label)
        {
            this.Add(Code((int) op), label);
        }

        public void Switch(CilLabel[] labels)
        {
            this.Add(OpCodes.Switch, labels);
        }

        public CilLabel NewLabel()
        {
            return new CilLabel();
        }

        public void MarkLabel(CilLabel label)
        {
            label.Position = this.instructions.Count;
        }

        public CilLabel NewMarkedLabel()
        {
            CilLabel label = this.NewLabel();
            this.MarkLabel(label);
            return label;
        }

        public void PushInt(int value)
        {
            this.Add(OpCodes.Ldc_I4, value);
        }

        public void PushLong(long value)
        {
            this.Add(OpCodes.Ldc_I8, value);
        }

        public void PushSingle(float value)
        {
            this.Add(OpCodes.Ldc_R4, value);
        }

        public void PushDouble(double value)
        {
            this.Add(OpCodes.Ldc_R8, value);
        }

        public void PushString(string value)
        {
            this.Add(OpCodes.Ldstr, value);
        }

        public void LoadTrue()
        {
            this.PushInt(1);
        }

        public void LoadFalse()
        {
            this.PushInt(0);
        }

        public void LoadArg(int index)
        {
            this.Add(OpCodes.Ldarg, new ArgSlot { Index = index });
        }

        public void LoadArgAddress(int index)
        {
            this.Add(OpCodes.Ldarga, new ArgSlot { Index = index });
        }

        public void StoreArg(int index)
        {
            this.Add(OpCodes.Starg, new ArgSlot { Index = index });
        }

        public void LoadLocal(int index)
        {
            this.Add(OpCodes.Ldloc, new LocalSlot { Index = index });
        }

        public void LoadLocalAddress(int index)
        {
            this.Add(OpCodes.Ldloca, new LocalSlot { Index = index });
        }

        public void StoreLocal(int index)
        {
            this.Add(OpCodes.Stloc, new LocalSlot { Index = index });
        }

        /// <summary>
        /// Opens a try block or a handler; the matching End... call closes it.
        /// </summary>
        public void StartBlock()
        {
            this.blockStarts.Push(this.instructions.Count);
        }

        public TryBlock EndTryBlock()
        {
            return new TryBlock(this.blockStarts.Pop(), this.instructions.Count);
        }

        public void EndCatchBlock(BranoMex.Prirara.PERWAPI.MetaDataItem exceptionType, TryBlock block)
        {
            this.AddHandler(ExceptionHandlerType.Catch, block, null, exceptionType);
        }

        public void EndFinallyBlock(TryBlock block)
        {
            this.AddHandler(ExceptionHandlerType.Finally, block, null, null);
        }

        public void EndFilterBlock(CilLabel filterStart, TryBlock block)
        {
            this.AddHandler(ExceptionHandlerType.Filter, block, filterStart, null);
        }

        private void AddHandler(ExceptionHandlerType kind, TryBlock block, CilLabel filterStart, BranoMex.Prirara.PERWAPI.MetaDataItem catchType)
        {
            Handler handler = new Handler();
            handler.Kind = kind;
            handler.Block = block;
            handler.Start = this.blockStarts.Pop();
            handler.End = this.instructions.Count;
            handler.FilterStart = filterStart;
            handler.CatchType = catchType;
            this.handlers.Add(handler);
        }

        public void OpenScope()
        {
            this.scopeDepth++;
        }

        public void CloseScope()
        {
            this.scopeDepth--;
        }

        /// <summary>
        /// Marks the source span of the instructions written next, for the symbol file. Without a
        /// file, the method's document (MethodDef.SetDocument) is meant.
        /// </summary>
        public void Line(uint startLine, uint startColumn, uint endLine, uint endColumn, BranoMex.Prirara.PERWAPI.SourceFile file)
        {
            PendingLine line = new PendingLine();
            line.Position = this.instructions.Count;
            line.File = file;
            line.StartLine = (int) startLine;
            line.StartColumn = (int) startColumn;
            line.EndLine = (int) endLine;
            line.EndColumn = (int) endColumn;
            this.lines.Add(line);
        }

        /// <summary>
        /// Names a local slot; the name goes to the symbol file.
        /// </summary>
        public void BindLocalName(string name, int index)
        {
            this.localNames[index] = name;
        }

        /// <summary>
        /// Writes the instructions into the Cecil body of method. Labels marked at the end of the
        /// code point at a closing nop.
        /// </summary>
        internal void WriteTo(MethodDefinition method, ModuleDefinition module, Document document)
        {
            Mono.Cecil.Cil.MethodBody body = method.Body;
            body.Instructions.Clear();
            body.ExceptionHandlers.Clear();
            List<Instruction> written = new List<Instruction>(this.instructions.Count + 1);
            foreach (Pending item in this.instructions)
            {
                written.Add(Instruction.Create(OpCodes.Nop));
            }
            Func<int, Instruction> at = delegate (int position)
            {
                if (position >= written.Count)
                {
                    Instruction end = Instruction.Create(OpCodes.Nop);
                    written.Add(end);
                    return end;
                }
                return written[position];
            };
            for (int i = 0; i < this.instructions.Count; i++)
            {
                Pending item = this.instructions[i];
                Instruction instruction = written[i];
                instruction.OpCode = item.Code;
                object operand = item.Operand;
                if (operand is CilLabel)
                {
                    operand = at(((CilLabel) operand).Position);
                }
                else if (operand is CilLabel[])
                {
                    CilLabel[] labels = (CilLabel[]) operand;
                    Instruction[] targets = new Instruction[labels.Length];
                    for (int j = 0; j < labels.Length; j++)
                    {
                        targets[j] = at(labels[j].Position);
                    }
                    operand = targets;
                }
                else if (operand is ArgSlot)
                {
                    int index = ((ArgSlot) operand).Index;
                    if (method.HasThis)
                    {
                        operand = index == 0 ? body.ThisParameter : method.Parameters[index - 1];
                    }
                    else
                    {
                        operand = method.Parameters[index];
                    }
                }
                else if (operand is LocalSlot)
                {
                    operand = body.Variables[((LocalSlot) operand).Index];
                }
                else if (operand is FieldRef)
                {
                    operand = ((FieldRef) operand).Resolve(module);
                }
                else if (operand is AttributeConstructorRef)
                {
                    operand = ((AttributeConstructorRef) operand).Resolve(module);
                }
                else if (operand is TypeSignature)
                {
                    operand = ((TypeSignature) operand).Resolve(module);
                }
                instruction.Operand = operand;
            }
            foreach (Handler handler in this.handlers)
            {
                ExceptionHandler result = new ExceptionHandler(handler.Kind);
                result.TryStart = at(handler.Block.Start);
                result.TryEnd = at(handler.Block.End);
                result.HandlerStart = at(handler.Start);
                result.HandlerEnd = at(handler.End);
                if (handler.Kind == ExceptionHandlerType.Filter)
                {
                    result.FilterStart = at(handler.FilterStart.Position);
                }
                if (handler.CatchType != null)
                {
                    result.CatchType = handler.CatchType.Resolve(module);
                }
                body.ExceptionHandlers.Add(result);
            }
            foreach (Instruction instruction in written)
            {
                body.Instructions.Add(instruction);
            }
            foreach (PendingLine line in this.lines)
            {
                Document file = line.File != null ? line.File.Document : document;
                if (file == null)
                {
                    continue;
                }
                SequencePoint point = new SequencePoint(at(line.Position), file);
                point.StartLine = line.StartLine;
                point.StartColumn = line.StartColumn;
                point.EndLine = line.EndLine;
                point.EndColumn = line.EndColumn;
                method.DebugInformation.SequencePoints.Add(point);
            }
            foreach (KeyValuePair<int, string> name in this.localNames)
            {
                if (name.Key < body.Variables.Count)
                {
                    method.DebugInformation.Scope = method.DebugInformation.Scope ?? new ScopeDebugInformation(written[0], null);
                    method.DebugInformation.Scope.Variables.Add(new VariableDebugInformation(body.Variables[name.Key], name.Value));
                }
            }
        }
    }
}
