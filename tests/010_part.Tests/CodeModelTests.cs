using Compiler;
using Xunit;
using CoreModel;
using Res = BranoMex.Prirara.Compiler.Properties.Resources;

public class CodeModelTests
{
    private readonly OverloadResolver resolver = new OverloadResolver();

    private TypeReference Type(string name) { return new NamedType(resolver, name); }

    [Fact]
    public void AnonymousMethodParametersAreTypedThroughItsParameterList()
    {
        TypeReference int32 = Type("System.Int32"), str = Type("System.String"), callback = Type("Demo.Callback");
        var method = new CodeModel.TypeSymbol(false, false, false) { DeclaringSymbol = callback };
        CodeModel.SymbolDefinition text = method.MemberList.AddItem("text", null, str, ParameterMode.Default);
        method.MemberList.ResultType = int32;

        Assert.Equal("TEXT", text.ResolvedFileName);
        Assert.Equal("text", text.Name);
        Assert.Same(str, resolver.GetArgumentType(null, new ConstantNode(method, 0)));
        Assert.Same(int32, resolver.GetArgumentType(null, new ConstantNode(method, -1)));
        Assert.Same(callback, resolver.GetArgumentType(null, method));
    }

    [Fact]
    public void ParameterListsCopyAndMatchByTypeAndModeAndCountDefaults()
    {
        TypeReference int32 = Type("System.Int32"), str = Type("System.String");
        var list = new ItemList(null);
        list.AddItem("a", null, int32, ParameterMode.Var);
        CodeModel.SymbolDefinition b = list.AddItem("b", null, str, ParameterMode.Default);
        b.Initializer = new CodeModel.ConstantInitializer(str, "x");
        Assert.Same(b.Initializer, b.DefaultValue);
        Assert.Equal(1, list.ResolvedCount);

        var copy = new ItemList(null);
        copy.CopyFrom(list);
        Assert.Equal(2, copy.Count);
        Assert.Equal("x", ((CodeModel.ConstantInitializer)copy[1].DefaultValue).Value.AsString);
        Assert.True(copy.Matches(list, true));

        copy[0].Mode = ParameterMode.Default;
        Assert.True(copy.Matches(list, false));
        Assert.False(copy.Matches(list, true));
        copy[1].Type = int32;
        Assert.False(copy.Matches(list, false));
    }

    [Fact]
    public void BuildMessagesTakeTheirKindFromTheTypeTextAndKeepRowAndColumn()
    {
        var warning = new Build.ErrorMessage(Res.StringWarning, "unused", "RW1", "a.pas", 3, 5);
        Assert.Equal(MessageKind.Warning, warning.MessageType);
        Assert.Equal(3, warning.SourceInfo.StartLine);
        Assert.Equal(5, warning.SourceInfo.StartColumn);
        Assert.Equal("RW1", warning.Code());

        var copy = (Build.ErrorMessage)warning.Clone();
        Assert.Equal(MessageKind.Warning, copy.MessageType);
        Assert.Equal("unused", copy.ShortMessageToString());
        Assert.Equal(MessageKind.Error, new Build.ErrorMessage("", "x", "CE1").MessageType);
    }
}

public class SourceMemberTests
{
    private readonly OverloadResolver resolver = new OverloadResolver();

    [Fact]
    public void PropertyAccessorsPointBackAtTheirPropertyAndItsParametersTypeIt()
    {
        var owner = new ClassSymbol(null, resolver);
        owner.SetNames("Shop", "SHOP");
        TypeReference int32 = new NamedType(resolver, "System.Int32"), str = new NamedType(resolver, "System.String");
        var property = new Prirara.Compiler.PropertyDefinition(owner) { Name = "Items" };
        property.Parameters.AddItem("index", null, int32, ParameterMode.Default);
        property.Parameters.ResultType = str;

        var first = new MethodDefinition { Name = "get_Items" };
        var second = new MethodDefinition { Name = "get_Items2" };
        property.ContainingType = first;
        Assert.Same(property, first.OwnerMember);
        property.ContainingType = second;
        Assert.Null(first.OwnerMember);
        Assert.Same(second, ((IProperty)property).ReadMethod);

        DisplayContext context = property;
        Assert.Same(owner, context.SelfType);
        Assert.Same(int32, context.GetParameterType(0));
        Assert.Same(str, context.GetResultType());
        Assert.Same(str, property.ReturnType);
        Assert.Equal("Shop.Items", context.ContextName);
        Assert.Equal("Items: System.String", property.ToString());
    }
}

public class SourceMethodOverloadTests
{
    private sealed class Resolver : OverloadResolver
    {
        public void Match(MethodList candidates, ArgumentList arguments)
        {
            FindBestMatch(null, "Put", new ResolutionContext(null, this, null, null), null, candidates, arguments);
        }

        // The validator decides compatibility; here an argument fits a parameter of its own type.
        protected internal override bool IsCompatibleParameter(ResolutionContext context, TypeReference ownerType, System.Collections.Generic.IList<TypeReference> genericArgs, ArgumentSlot arg, ParameterSymbol parameter, TypeReference paramType)
        {
            return Compare(paramType, GetArgumentType(null, arg.Value), false);
        }
    }

    private static int[] BindOneInt32(bool secondHasInitializer)
    {
        var resolver = new Resolver();
        TypeReference int32 = new NamedType(resolver, "System.Int32"), str = new NamedType(resolver, "System.String");
        var put = new MethodDefinition { Name = "Put" };
        put.Parameters.AddItem("count", null, int32, ParameterMode.Default);
        CodeModel.SymbolDefinition text = put.Parameters.AddItem("text", null, str, ParameterMode.Default);
        if (secondHasInitializer) text.Initializer = new CodeModel.ConstantInitializer(str, "none");
        var candidates = new MethodList();
        candidates.Add(put);
        var arguments = new ArgumentList();
        arguments.Add(new CodeModel.ConstantInitializer(int32, 5), null, ParameterMode.Positional);
        resolver.Match(candidates, arguments);
        return arguments.ParameterIndices;
    }

    [Fact]
    public void ASourceParameterWithAnInitializerMayBeLeftOutOfACall()
    {
        Assert.Null(BindOneInt32(false));
        Assert.Equal(new[] { 0 }, BindOneInt32(true));
    }
}

public class AttributeBlobTests
{
    private readonly OverloadResolver resolver = new OverloadResolver();

    [Fact]
    public void ArgumentsAreWrittenWithTheirTypeTagAndLittleEndianValue()
    {
        TypeReference int32 = new NamedType(resolver, "System.Int32"), str = new NamedType(resolver, "System.String");
        var stream = new System.IO.MemoryStream();
        Assert.True(ValidatorBase.WriteTypeCode(stream, int32, 7));
        Helpers.WriteValue(stream, int32, new ConstantValue(int32, 300));
        Assert.True(ValidatorBase.WriteTypeCode(stream, str, 13));
        Helpers.WriteValue(stream, str, new ConstantValue(str) { AsString = "ab" });
        Helpers.WriteValue(stream, str, new ConstantValue(str) { AsString = null });
        Assert.Equal(new byte[] { 8, 0x2C, 1, 0, 0, 14, 2, (byte)'a', (byte)'b', 255 }, stream.ToArray());
    }

    [Fact]
    public void LengthsTakeOneTwoOrFourBytes()
    {
        var stream = new System.IO.MemoryStream();
        Helpers.WriteCompressedLength(stream, 5);
        Helpers.WriteCompressedLength(stream, 300);
        Helpers.WriteCompressedLength(stream, 70000);
        Assert.Equal(new byte[] { 5, 0x81, 0x2C, 0xC0, 0x01, 0x11, 0x70 }, stream.ToArray());
    }
}

public class CompileReferenceTests
{
    [Fact]
    public void AReferenceTakesNameTokenAndVersionFromTheAssemblyName()
    {
        var name = new System.Reflection.AssemblyName("Shop.Core, Version=1.2.3.4, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        var reference = new Compilation.AssemblyReference { ReferenceName = "core" };
        reference.LoadAssemblyName(name);
        Assert.Equal("Shop.Core", reference.Name);
        Assert.Equal(new ushort[] { 1, 2, 3, 4 }, reference.Version);
        Assert.Equal(name.GetPublicKeyToken(), reference.PublicKeyToken);

        reference.Version = null;
        Assert.Null(reference.Version);
        Assert.Throws<System.Exception>(() => reference.Version = new ushort[0]);
    }
}
