using Xunit;
using CoreModel;

/// <summary>The unit's index of extension methods (Configuration/ol.cs AttributeIndex), as ParseHelpers fills it and MemberResolver2 asks it.</summary>
public class ExtensionMethodIndexTests
{
    [Fact]
    public void ExtensionMethodsAreFoundByUpperNameForAnAssignableReceiverOnly()
    {
        var resolver = new OverloadResolver();
        TypeReference extension = new NamedType(resolver, "System.Runtime.CompilerServices.ExtensionAttribute");
        TypeReference text = new NamedType(resolver, "System.String"), number = new NamedType(resolver, "System.Int32");
        resolver.FExtensionAttributeDef = extension;

        var helpers = new ClassSymbol(null, resolver);
        helpers.SetNames("TextHelpers", "TEXTHELPERS");
        var twice = new MethodSymbol { Name = "Twice", IsStatic = true };
        twice.AddParameter(new ParameterSymbol("s", text));
        twice.AddAttribute(new AspectDeclaration { Type = extension });
        var plain = new MethodSymbol { Name = "Plain", IsStatic = true };
        plain.AddParameter(new ParameterSymbol("s", text));
        helpers.AddMember(twice);
        helpers.AddMember(plain);

        var index = new AttributeIndex(resolver);
        index.IndexTypes(new TypeReference[] { helpers });

        var found = new MethodList();
        index.CollectByNameFromType(text, "TWICE", found);
        Assert.Equal(1, found.Count);
        Assert.Same(twice, found.GetItem(0));

        var none = new MethodList();
        index.CollectByNameFromType(number, "TWICE", none);
        index.CollectByName("PLAIN", none);
        Assert.Equal(0, none.Count);
    }
}
