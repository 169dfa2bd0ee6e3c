using System.IO;
using BranoMex.Prirara.Project;
using Xunit;

public class ProjectFileTests
{
    const string Sample = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Project DefaultTargets=""Build"" xmlns=""http://schemas.microsoft.com/developer/msbuild/2003"">
  <PropertyGroup>
    <RootNamespace>Hello</RootNamespace>
    <OutputType>Exe</OutputType>
    <AssemblyName>Hello</AssemblyName>
    <PostBuildEvent>echo done</PostBuildEvent>
  </PropertyGroup>
  <PropertyGroup Condition="" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' "">
    <OutputPath>bin\Debug\</OutputPath>
    <DefineConstants>DEBUG;TRACE</DefineConstants>
    <GeneratePDB>True</GeneratePDB>
    <CpuType>x86</CpuType>
    <StartMode>Program</StartMode>
  </PropertyGroup>
  <ItemGroup>
    <Reference Include=""System.Xml"" />
    <Reference Include=""lib\Foo.dll"" />
  </ItemGroup>
  <ItemGroup>
    <Compile Include=""Program.pas"" />
    <EmbeddedResource Include=""Strings.resx"" />
    <Content Include=""readme.txt"">
      <CopyToOutputDirectory>PreserveNewest</CopyToOutputDirectory>
    </Content>
  </ItemGroup>
  <Import Project=""$(MSBuildExtensionsPath)\BranoMex Software\Prirara\BranoMex.Prirara.targets"" />
</Project>";

    static string Write(string dir, string name, string text)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    static void AssertSampleContent(PriraraProject project)
    {
        Assert.Equal("Hello", project.Options.DefaultNamespace);
        Assert.Equal(ProjectType.Exe, project.Options.ProjectType);
        Assert.Equal("echo done", project.Options.PostBuildEvent);
        Assert.Equal(2, project.ReferenceCount);
        Assert.Equal(3, project.FileCount);
        Assert.Equal(BuildAction.Compile, project.File(0).BuildAction);
        Assert.Equal(BuildAction.EmbeddedResource, project.File(1).BuildAction);
        Assert.Equal(FileCopyAction.PreserveNewest, project.File(2).CopyAction);
        project.SetActiveConfiguration("Debug");
        IPriraraProjectConfiguration debug = project.GetActiveConfiguration();
        Assert.Equal(@"bin\Debug\", debug.OutputPath);
        Assert.Equal("DEBUG;TRACE", debug.ConditionalDefines);
        Assert.True(debug.GeneratePDB);
        Assert.Equal(DotNetMode.x86, debug.CpuType);
        Assert.Equal(DebugStartMode.Program, debug.StartMode);
    }

    [Fact]
    public void MsBuildProjectSurvivesSaveAndLoad()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        var project = new PriraraProject();
        project.LoadFromFile(Write(dir, "Hello.prproj", Sample));
        AssertSampleContent(project);
        Assert.Equal(1, project.MsBuildImports.Count);

        string saved = Path.Combine(dir, "Saved.prproj");
        project.SaveToFile(saved);
        var again = new PriraraProject();
        again.LoadFromFile(saved);
        AssertSampleContent(again);
        Assert.Equal(1, again.MsBuildImports.Count);

        // An old-style project's FrameworkFolder is its configuration's framework folder, saved as MSBuild too.
        var old = new PriraraProject();
        old.LoadFromFile(Write(dir, "Old.chrome", "<AdrenochromeProject><Configurations><Configuration Name=\"Debug\" FrameworkFolder=\"fx\" /></Configurations></AdrenochromeProject>"));
        old.SaveToFile(saved);
        again = new PriraraProject();
        again.LoadFromFile(saved);
        Assert.Equal("fx", again.Configuration(0).FrameworkFolder);

        // A hint path with an ampersand comes back as written, and a configuration's remote debug machine (a user
        // setting, read from the project file into the user store) is what its property reads, before and after a save.
        var other = new PriraraProject();
        other.LoadFromFile(Write(dir, "Other.prproj", Sample.Replace("<Reference Include=\"lib\\Foo.dll\" />", "<Reference Include=\"Foo\"><HintPath>lib\\R&amp;D\\Foo.dll</HintPath></Reference>")
            .Replace("<StartMode>Program</StartMode>", "<StartMode>Program</StartMode>\n    <RemoteDebugMachine>box</RemoteDebugMachine>")));
        other.SaveToFile(saved);
        again = new PriraraProject();
        again.LoadFromFile(saved);
        foreach (PriraraProject loaded in new[] { other, again })
        {
            Assert.Equal(@"lib\R&D\Foo.dll", loaded.Reference(1).AssemblyName);
            loaded.SetActiveConfiguration("Debug");
            Assert.Equal("box", ((PriraraProjectConfiguration)loaded.GetActiveConfiguration()).RemoteDebugMachine);
        }

        // Its PreserveNewest file is copied by the build (before the key check ends it) when newer than the output's copy.
        Directory.CreateDirectory(Path.Combine(dir, "bin", "Debug"));
        File.SetLastWriteTimeUtc(Write(Path.Combine(dir, "bin", "Debug"), "readme.txt", "old"), System.DateTime.UtcNow.AddHours(-1));
        Write(dir, "readme.txt", "new");
        var built = new PriraraProject();
        built.LoadFromFile(Write(dir, "Copy.prproj", Sample.Replace("<EmbeddedResource Include=\"Strings.resx\" />", "")));
        built.SetActiveConfiguration("Debug");
        Assert.False(new Build.ProjectCompiler().BuildProject(built, false));
        Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "bin", "Debug", "readme.txt")));
        // An output newer than its sources is up to date: the build (UseCache, its default) is skipped; without the cache it runs.
        File.SetLastWriteTimeUtc(Write(Path.Combine(dir, "bin", "Debug"), "Hello.exe", ""), System.DateTime.UtcNow.AddHours(1));
        Assert.True(new Build.ProjectCompiler().BuildProject(built, false));
        Assert.False(new Build.ProjectCompiler { UseCache = false }.BuildProject(built, false));
    }

    [Fact]
    public void DefaultsAreNotWrittenAndProjectWithoutConfigurationsGetsDebugAndRelease()
    {
        var project = new PriraraProject();
        project.Options.AssemblyName = "Lib";
        project.Options.ProjectType = ProjectType.Library;
        string xml = project.SaveToXML();
        Assert.Contains("<OutputType>Library</OutputType>", xml);
        Assert.DoesNotContain("RunPostBuildEvent", xml);

        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        var loaded = new PriraraProject();
        loaded.LoadFromFile(Write(dir, "Lib.prproj", xml));
        Assert.Equal(2, loaded.ConfigurationCount);
        Assert.Equal("Debug", loaded.Configuration(0).Name);
        Assert.Equal(ProjectType.Library, loaded.Options.ProjectType);
    }

    [Fact]
    public void UnreadableConditionFailsTheLoad()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        string text = Sample.Replace("'$(Configuration)|$(Platform)' == 'Debug|AnyCPU'", "'$(Platform)' == 'AnyCPU'");
        var project = new PriraraProject();
        Assert.Throws<global::Project.References.ProjectLoadException>(() => project.LoadFromFile(Write(dir, "Bad.prproj", text)));
    }
}
