using CoreModel;
using Xunit;

/// <summary>
/// A set type declared in a unit's interface, built behind the key checks (InitializeSystemTypes'
/// stays in force): parsed, resolved and given its members when the member signatures are bound.
/// </summary>
public class SetTypeBuildTests
{
    [Fact]
    public void ASetTypeOfTheInterfaceGetsItsWordsAndOperators()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        project.Resolver.LoadAssembly(typeof(object).Assembly.Location, false, null);
        project.ResolvePrimitiveTypes();
        Assert.True(project.RegisterSystemTypes());
        Assert.True(project.AddSource("flags.pas",
            "namespace Sets;\ninterface\ntype\n  Flags = public set of 0..31;\nimplementation\nend."));

        Session unit = project.SourceFiles[0];
        Assert.True(FrontEnd.ParseHelpers.TryParseCompilationUnit(unit.RootScope));
        unit.IsInterfaceSection = false;
        Assert.True(project.ResolveTypes());
        Assert.True(FrontEnd.ParseHelpers.TryParseMemberList(unit.RootScope));
        Assert.True(project.ResolveMemberSignatures());
        Assert.Empty(project.Messages);

        ClassSymbol flags = (ClassSymbol)project.FindTypeByName("SETS.FLAGS");
        Assert.Equal("System.ValueType", flags.ParentType.FullName);
        Assert.NotNull(flags.GetMethod("OP_EQUALITY"));
        Assert.NotNull(flags.GetMethod("OP_IN"));
    }
}
