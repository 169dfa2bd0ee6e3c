using System;
using System.Collections;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using Eco.Ide;
using VsHost;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    /// <summary>
    /// The package's IDE service answers a designer for the file it designs (its site hands out the
    /// file's project item, as Visual Studio's designer host does) in a solution of two projects:
    /// the file, its project, the project's referenced assemblies and their types.
    /// </summary>
    [Collection("Display")]
    public class SolutionServicesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "EcoSolutionTest" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PackageHost.Run((host, package) => { host.Solution.Close(false); return 0; });
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ADesignersSite_GivesItsFileAndProject_WithItsAssembliesAndTypes_AndAnUnbuiltReferenceIsReported()
        {
            PackageHost.Run((host, package) =>
            {
                host.Solution.Close(false);
                host.OfferSolutionServices();
                Directory.CreateDirectory(dir);
                string template = Path.Combine(dir, "Template.csproj");
                File.WriteAllText(template, "<Project />");
                EnvDTE.Project model = host.Solution.Proxy.AddFromTemplate(template, Path.Combine(dir, "Model"), "Model", false);
                EnvDTE.Project app = host.Solution.Proxy.AddFromTemplate(template, Path.Combine(dir, "App"), "App", false);
                string form = Path.Combine(dir, "Form1.cs");
                File.WriteAllText(form, "");
                EnvDTE.ProjectItem item = app.ProjectItems.AddFromFileCopy(form);
                HostProject hostApp = host.Solution.Find("App");
                hostApp.ReferencePaths["System.Drawing"] = typeof(System.Drawing.Point).Assembly.Location;
                hostApp.ReferencePaths["Model"] = Path.Combine(dir, "Model/bin/Debug/Model.dll");
                VSLangProj.VSProject references = (VSLangProj.VSProject)app.Object;
                references.References.Add("System.Drawing");
                references.References.AddProject(model);

                ServiceContainer site = new ServiceContainer();
                site.AddService(typeof(EnvDTE.ProjectItem), item);
                IIdeService ide = (IIdeService)PackageHost.ServicesAtLoad[typeof(IIdeService)];
                EcoIdeIntegration.RegisterService(typeof(IMessageService), PackageHost.ServicesAtLoad[typeof(IMessageService)]);

                IIdeFile file = ide.GetCurrentFile(site);
                IIdeProject project = ide.GetOwningProject(site);
                Assert.Equal(Path.Combine(dir, "App/Form1.cs"), file.Name);
                Assert.Equal(app.FullName, project.FileName);
                Assert.Equal(app.FullName, file.GetOwningProject().FileName);

                ICollection assemblies = project.GetReferredAssemblies();
                Assert.Equal(typeof(System.Drawing.Point).Assembly.FullName, Assert.IsType<AssemblyName>(Assert.Single(assemblies)).FullName);
                Assert.Equal(new[] { typeof(System.Drawing.Point) }, project.GetFilteredTypes(new PointFilter()));
                Assert.EndsWith("Error: Assembly not found, has the project been compiled? " + Path.Combine(dir, "Model/bin/Debug/Model.dll") + "\r\n", host.OutputWindow.ActivePane.Text.ToString());
                return 0;
            });
        }

        class PointFilter : ITypeFilter
        {
            public bool Accept(Type type) { return type.Name == "Point"; }
        }
    }
}
