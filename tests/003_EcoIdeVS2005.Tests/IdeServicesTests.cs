using System;
using System.IO;
using Eco.Ide;
using Eco.Ide.VS2005;
using VsHost;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    public class IdeServicesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "EcoIdeTest" + Guid.NewGuid().ToString("N"));
        readonly HostDte host = new HostDte();

        public void Dispose()
        {
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        EnvDTE.Project AddProject(string name)
        {
            Directory.CreateDirectory(dir);
            string template = Path.Combine(dir, "Template.csproj");
            File.WriteAllText(template, "<Project />");
            return host.Solution.Proxy.AddFromTemplate(template, Path.Combine(dir, name), name, false);
        }

        [Fact]
        public void ProjectsOfASolution_FindAndAddTheirOwnFiles()
        {
            EnvDTE.Project model = AddProject("Model");
            EnvDTE.Project app = AddProject("App");
            IIdeProject ideModel = new IdeProjectImpl(model, null);
            IIdeProject ideApp = new IdeProjectImpl(app, null);

            string fileName = Path.Combine(Path.Combine(dir, "Model"), "Notes.txt");
            IIdeFile file = ideModel.AddNewTextFile(fileName, "first");

            Assert.Equal("first", File.ReadAllText(fileName));
            Assert.Equal(fileName, file.Name);
            Assert.Equal(model.FullName, file.GetOwningProject().FileName);
            Assert.True(ideModel.ContainsFile(fileName));
            Assert.False(ideApp.ContainsFile(fileName));

            // Files inside folders are found too.
            EnvDTE.ProjectItem folder = app.ProjectItems.AddFolder("Forms", "");
            string nested = Path.Combine(Path.Combine(dir, "App"), "Form1.cs");
            File.WriteAllText(nested, "");
            folder.ProjectItems.AddFromFileCopy(nested);
            Assert.True(ideApp.ContainsFile(Path.Combine(Path.Combine(Path.Combine(dir, "App"), "Forms"), "Form1.cs")));

            ideApp.AddReferencedAssembly("System.Drawing");
            Assert.Equal(new[] { "System.Drawing" }, host.Solution.Find("App").References);
            Assert.Empty(host.Solution.Find("Model").References);
        }
    }
}
