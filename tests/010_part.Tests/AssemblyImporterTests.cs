using System;
using Xunit;
using CoreModel;

public class AssemblyImporterTests
{
    [Fact]
    public void ImportsAGenericFrameworkTypeWithItsMembers()
    {
        FrontEnd.AssemblyImporter importer = new FrontEnd.AssemblyImporter(new OverloadResolver());
        Assert.Equal("mscorlib", importer.LoadAssembly(typeof(object).Assembly.Location, false, null).Name);
        Assert.True(importer.IsKnownNamespace("SYSTEM.COLLECTIONS"));

        TypeReference list = importer.ResolveType("SYSTEM.COLLECTIONS.GENERIC.LIST`1");
        Assert.True(list.IsExternal);
        Assert.Equal("System.Object", list.ParentType.FullName);
        MethodList add = new MethodList();
        list.GetMethods(TypeFindMethodsMask.None, "ADD", add);
        Assert.Equal(1, add.Count);
        Assert.Same(list.GetGenericParameter(0), add.GetItem(0).GetParameter(0).Type);
        bool indexed = false;
        Assert.True(list.HasProperty(TypeFindMethodsMask.None, "COUNT", ref indexed));

        TypeReference day = importer.ResolveType("SYSTEM.DAYOFWEEK");
        Assert.True(day.IsEnum);
        Assert.Equal(1L, day.GetConst(TypeFindMethodsMask.None, "MONDAY").Value.AsInt64);

        // The attribute readers (OverloadResolver.ReadAttributes) take the arguments as constants.
        TypeReference obsolete = importer.ResolveType("SYSTEM.OBSOLETEATTRIBUTE");
        CustomAttribute usage = null;
        for (int i = 0; i < obsolete.CustomAttributeCount; i++)
            if (obsolete.GetScope(i).GetAttributeType().FullName == "System.AttributeUsageAttribute") usage = obsolete.GetScope(i);
        Assert.Equal((long)(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method
            | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate),
            ((CodeModel.ConstantInitializer)usage.GetArgument(0)).Value.AsInt64);
    }

    [Fact]
    public void InternalTypesAreUsableOnlyFromAFriendAssembly()
    {
        string self = typeof(AssemblyImporterTests).Assembly.Location;
        FrontEnd.AssemblyImporter plain = new FrontEnd.AssemblyImporter(new OverloadResolver());
        plain.LoadAssembly(self, false, null);
        Assert.NotNull(plain.ResolveType("NAMEDTYPE"));
        Assert.Null(plain.FindCanonicalUserType("NAMEDTYPE"));
        Assert.NotNull(plain.FindCanonicalUserType("ASSEMBLYIMPORTERTESTS"));

        FrontEnd.AssemblyImporter friend = new FrontEnd.AssemblyImporter(new OverloadResolver());
        friend.LoadAssembly(self, true, null);
        Assert.NotNull(friend.FindCanonicalUserType("NAMEDTYPE"));
    }
}
