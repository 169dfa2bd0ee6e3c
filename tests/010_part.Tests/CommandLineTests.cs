using System.IO;
using BranoMex.Prirara.Commandline;
using BranoMex.Prirara.Project;
using Xunit;

public class CommandLineTests
{
    [Theory]
    [InlineData("msgCOInvalidParameter", "/foo", "a.pas")]
    [InlineData("msgCOSwitchNeedsAValue", "/out", "a.pas")]
    [InlineData("msgCOInvalidOutputType", "/type:dll", "a.pas")]
    [InlineData("msgCOInvalidOutputFormat", "/cputype:arm", "a.pas")]
    [InlineData("msgCOSwitchNotAllowedWhenCompilingProject", "/out:a.exe", "a.prproj")]
    [InlineData("msgCOInvalidParameter")]
    public void BadCommandLineIsRefusedWithItsMessage(string key, params string[] args)
    {
        var e = Assert.Throws<ArgException>(() => CommandLineOptions.Parse(args));
        Assert.StartsWith(key, e.Message);
        Assert.Equal(1, Program.Main(args));
    }

    [Fact]
    public void SourcesAndSwitchesMakeTheProject()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        var options = CommandLineOptions.Parse(new[] { "Main.pas", "/type:library", "/out:" + Path.Combine(dir, "Lib.dll"), "/ref:System.Xml;lib/Foo.dll", "/define:DEBUG", "/cputype:x64", "/stoponerror" });
        PriraraProject project = options.CreateProject();
        Assert.True(options.StopOnFirstError);
        Assert.Equal("Lib", project.Options.AssemblyName);
        Assert.Equal(ProjectType.Library, project.Options.ProjectType);
        Assert.Equal(1, project.FileCount);
        Assert.Equal(BuildAction.Compile, project.File(0).BuildAction);
        Assert.Equal(2, project.ReferenceCount);
        Assert.Equal("lib/Foo.dll", project.Reference(1).AssemblyName);
        IPriraraProjectConfiguration configuration = project.GetActiveConfiguration();
        Assert.Equal(dir, configuration.OutputPath);
        Assert.Equal("DEBUG", configuration.ConditionalDefines);
        Assert.Equal(DotNetMode.x64, configuration.CpuType);
    }

    [Fact]
    public void ProjectThatCannotBeLoadedEndsTheRun()
    {
        Assert.Equal(1, Program.Main(new[] { Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".prproj") }));
    }
}
