using System;
using System.Collections.Generic;
using Xunit;
using CoreModel;

/// <summary>A named type for the resolver's rules (the importer that makes real ones is not in yet).</summary>
sealed class NamedType : TypeReference
{
    public NamedType(OverloadResolver resolver, string fullName) : base(null, resolver)
    {
        SetNames(fullName, fullName.ToUpperInvariant());
    }

    public override TypeKind Kind { get { return TypeKind.Regular; } }
    public override string FullName { get { return NameWithCase; } }
    public override bool HasMethodScope { get { return false; } }
}

/// <summary>A resolver whose parameter check is the type comparison (CompilerProject's override is not in yet).</summary>
sealed class ComparingResolver : OverloadResolver
{
    protected internal override bool IsCompatibleParameter(ResolutionContext Context, TypeReference OwnerType, IList<TypeReference> GenericArgs, ArgumentSlot Arg, ParameterSymbol ParamGI, TypeReference paramType)
    {
        return Compare(GetArgumentType(null, Arg.Expression), paramType, false, GenericArgs, false);
    }

    public MethodSymbol Pick(ArgumentList args, params MethodSymbol[] candidates)
    {
        MethodList procs = new MethodList();
        foreach (MethodSymbol m in candidates) procs.Add(m);
        FindBestMatch(null, null, new ResolutionContext(null, this, null, null), null, procs, args);
        return procs.Count == 1 ? procs.GetItem(0) : null;
    }
}

public class OverloadResolverTests
{
    private readonly OverloadResolver resolver = new OverloadResolver();

    private TypeReference Type(string name) { return new NamedType(resolver, name); }

    [Fact]
    public void ScalarCompatibilityFollowsTheTypeCodes()
    {
        TypeReference int32 = Type("System.Int32"), b = Type("System.Byte"), single = Type("System.Single"),
            dbl = Type("System.Double"), str = Type("System.String"), chr = Type("System.Char"), boolean = Type("System.Boolean");
        Assert.True(resolver.IsCompatibleWith(int32, b));
        Assert.True(resolver.IsCompatibleWith(single, int32));
        Assert.True(resolver.IsCompatibleWith(str, chr));
        Assert.False(resolver.IsCompatibleWith(int32, dbl));
        Assert.False(resolver.IsCompatibleWith(chr, str));
        Assert.False(resolver.IsCompatibleWith(int32, boolean));
    }

    [Fact]
    public void CompareInfersAMethodGenericParameterOnceAndHoldsIt()
    {
        TypeReference list = Type("System.Collections.Generic.List`1");
        MethodSymbol method = new MethodSymbol { Name = "Sum" };
        GenericParameterSymbol t = new BranoMex.Prirara.Compiler.GenericParam(null, method, null, resolver);
        method.AddGenericParameter(t);
        TypeReference int32 = Type("System.Int32"), str = Type("System.String");

        GenericInstance ofInt = resolver.InstantiateInterface(list, new[] { int32 });
        GenericInstance ofT = resolver.InstantiateInterface(list, new[] { (TypeReference)t });
        var tags = new List<TypeReference> { null };
        Assert.True(OverloadResolver.Compare(ofInt, ofT, false, tags, false));
        Assert.Same(int32, tags[0]);
        Assert.False(OverloadResolver.Compare(resolver.InstantiateInterface(list, new[] { str }), ofT, false, tags, false));
        Assert.Same(ofInt, resolver.InstantiateInterface(list, new[] { int32 }));
    }

    [Fact]
    public void ConstantArithmeticChecksKindAndOverflow()
    {
        TypeReference int32 = Type("System.Int32"), b = Type("System.Byte");
        ConstantValue sum = new ConstantValue(int32, 40);
        sum.Add(new ConstantValue(int32, 2), null);
        Assert.Equal(42, sum.AsInt32);
        Assert.Equal("Type Mismatch", Assert.Throws<EvaluationException>(() => sum.AsBoolean).Message);

        ConstantValue big = new ConstantValue(b) { ReplaceOnAssign = true };
        big.AsByte = 200;
        ConstantValue more = new ConstantValue(b) { ReplaceOnAssign = true };
        more.AsByte = 100;
        Assert.Throws<OverflowException>(() => big.Add(more, null));
    }

    [Fact]
    public void FindBestMatchPicksTheFittingOverloadAndInfersGenericsOnEveryCall()
    {
        ComparingResolver r = new ComparingResolver();
        TypeReference int32 = new NamedType(r, "System.Int32"), str = new NamedType(r, "System.String");
        MethodSymbol ofInt = new MethodSymbol { Name = "F" }, ofString = new MethodSymbol { Name = "F" }, id = new MethodSymbol { Name = "Id" };
        ofInt.AddParameter(new ParameterSymbol("a", int32));
        ofString.AddParameter(new ParameterSymbol("a", str));
        GenericParameterSymbol t = new BranoMex.Prirara.Compiler.GenericParam(null, id, null, r);
        id.AddGenericParameter(t);
        id.AddParameter(new ParameterSymbol("x", t));
        for (int call = 0; call < 2; call++)
        {
            ArgumentList args = new ArgumentList();
            args.Add(new NullableExpr(str), null, ParameterMode.Positional);
            Assert.Same(ofString, r.Pick(args, ofInt, ofString));
            args = new ArgumentList();
            args.Add(new NullableExpr(int32), null, ParameterMode.Positional);
            Assert.Same(id, r.Pick(args, id));
            Assert.Same(int32, args.GenericArguments[0]);
        }
        ArgumentList none = new ArgumentList();
        none.Add(new NullableExpr(int32), null, ParameterMode.Positional);
        Assert.Null(r.Pick(none, ofString));
    }
}
