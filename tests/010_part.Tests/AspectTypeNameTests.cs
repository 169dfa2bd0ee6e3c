using BranoMex.Prirara.Cirrus;
using Xunit;
using ڄ;

/// <summary>
/// An aspect names a type to the compiler (CompilerHost.ResolveTypeName, as IServices.GetType and
/// FindContextType hand the name on): !n is the target class's n-th type parameter, !!n the
/// target method's, a plain name a type of the project. (A type's Name in the model is its upper-case key.)
/// </summary>
public class AspectTypeNameTests
{
    [Fact]
    public void TypeParameterReferencesAndProjectTypesResolve()
    {
        ᅂ.CompilerProject project = new ᅂ.CompilerProject();
        project.Resolver = new ᅂ.AssemblyImporter(project);
        Session unit = new Session(project);
        unit.NamespaceKey = "";
        ClassSymbol box = new ClassSymbol(unit, project);
        box.SetNames("Box", "BOX");
        box.AddGenericParameter().SetNames("TItem", "TITEM");
        box.AddGenericParameter().SetNames("TKey", "TKEY");
        MethodDefinition map = box.AddMethod();
        map.SetNames("Map", "MAP");
        map.AddGenericParameter().SetNames("TResult", "TRESULT");
        project.RegisterType(box);

        AspectBinding.CompilerHost host = new AspectBinding.CompilerHost(project);
        IType second = host.ResolveTypeName(box, map, "!2");
        Assert.Equal(BranoMex.Prirara.Cirrus.TypeKind.GenericParameter, second.Kind);
        Assert.Equal("TKey", second.Name, ignoreCase: true);
        Assert.Equal("TResult", host.ResolveTypeName(box, map, "!!1").Name, ignoreCase: true);
        Assert.Equal("Box", host.ResolveTypeName(box, map, "Box").Name, ignoreCase: true);
        Assert.Throws<System.IndexOutOfRangeException>(() => host.ResolveTypeName(box, map, "!3"));
    }
}
