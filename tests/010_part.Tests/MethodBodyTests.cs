using System;
using System.IO;
using System.Reflection;
using App.Codegen;
using BranoMex.Prirara.PERWAPI;
using Xunit;
using BackEnd;

/// <summary>A method body emitted through the back end (MethodDefinitionNode over the PE writer), written and run.</summary>
public class MethodBodyTests
{
    [Fact]
    public void AComparisonBeforeABranchIsFoldedIntoOneCompareAndBranch()
    {
        var file = new PEFile("Folding", "Folding.dll");
        ValueTypeBuilder objectType = file.AddAssemblyRef("mscorlib").AddClass("System", "Object");
        ClassDefBuilder type = file.AddClass((TypeDefFlags)1, "Folding", "Compare", objectType);
        var parameters = new[] { new ParameterTypeBuilder(LocalFlags.None, "a", PrimitiveType.Int32), new ParameterTypeBuilder(LocalFlags.None, "b", PrimitiveType.Int32) };
        MethodDef method = type.AddMethod(MethodDefFlags.Public | MethodDefFlags.Static | MethodDefFlags.HideBySig, MethodImplFlags.IL, "Below", PrimitiveType.Boolean, parameters, false);

        var body = new MethodDefinitionNode(new AssemblyGenerator(), method);
        body.BeginCode(new EmitContext());
        body.EmitLoadArg(0, false);
        body.EmitLoadArg(1, false);
        body.EmitOperation(Operation.Less);
        object otherwise = body.GetCodeGen();
        body.EmitBranch(ScopeKind.IfFalse, otherwise);
        body.EmitBoolean(true);
        body.EmitOperation(Operation.Return);
        body.SetCodeGen(otherwise);
        body.EmitBoolean(false);
        body.EmitOperation(Operation.Return);
        body.SetMaxStack(2);

        var image = new MemoryStream();
        file.SetOutputStream(image);
        file.WritePEFile(false);

        Mono.Cecil.MethodDefinition written = Mono.Cecil.ModuleDefinition.ReadModule(new MemoryStream(image.ToArray())).GetType("Folding.Compare").Methods[0];
        Assert.Contains(written.Body.Instructions, i => i.OpCode.Code == Mono.Cecil.Cil.Code.Bge || i.OpCode.Code == Mono.Cecil.Cil.Code.Bge_S);
        Assert.DoesNotContain(written.Body.Instructions, i => i.OpCode.Code == Mono.Cecil.Cil.Code.Clt);

        // A symbol writer asking the written type's name into a buffer with room to spare gets it with its terminator.
        IntPtr name = System.Runtime.InteropServices.Marshal.AllocHGlobal(64);
        System.Runtime.InteropServices.Marshal.Copy(new string('x', 32).ToCharArray(), 0, name, 32);
        uint length, flags = 0;
        new MetaDataEmitter(file).GetTypeDefProps(type.GetToken(), name, 32, out length, ref flags);
        Assert.Equal("Folding.Compare\0x", System.Runtime.InteropServices.Marshal.PtrToStringUni(name, 17));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(name);

        MethodInfo below = Assembly.Load(image.ToArray()).GetType("Folding.Compare").GetMethod("Below");
        Assert.Equal(true, below.Invoke(null, new object[] { 1, 2 }));
        Assert.Equal(false, below.Invoke(null, new object[] { 2, 2 }));
    }
}
