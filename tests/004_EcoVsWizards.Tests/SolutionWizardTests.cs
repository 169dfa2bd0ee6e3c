using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.TemplateWizard;
using VsHost;
using Xunit;

namespace Eco.VsWizards.Tests
{
    [Collection("Display")]
    public class SolutionWizardTests : IDisposable
    {
        readonly string outDir = Path.Combine(Path.GetTempPath(), "EcoWizardTest" + Guid.NewGuid().ToString("N"));
        readonly HostDte host = new HostDte();

        public void Dispose()
        {
            if (Directory.Exists(outDir))
                Directory.Delete(outDir, true);
        }

        void Run(string projectName, Func<SolutionWizardForm, DialogResult> answer)
        {
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            replacements["$destinationdirectory$"] = Path.Combine(outDir, projectName);
            replacements["$safeprojectname$"] = projectName;
            replacements["LanguageExtension"] = "cs";
            TemplateEngine.RunProjectWizard(new EcoSolutionWizard(), host,
                Path.Combine(TemplateEngine.TemplateDir, "EcoSolution.vstemplate"), replacements,
                form => answer((SolutionWizardForm)form));
        }

        string Text(string project, string file)
        {
            return File.ReadAllText(host.Solution.Find(project).FindItem(file).Path);
        }

        [Fact]
        public void XmlStorageInProcess_MakesModelObjectSpaceAndWinformProjects()
        {
            Run("Shop 1", form =>
            {
                form.Storage = Storage.Xml;
                form.Persistence = Persistence.Local;
                return DialogResult.OK;
            });

            Assert.Equal(new[] { "Shop 1.Model", "Shop 1.EcoSpace", "Shop 1" }, host.Solution.Projects.Select(p => p.Name));
            HostProject ecoSpace = host.Solution.Find("Shop 1.EcoSpace");
            Assert.Contains("Shop_1EcoSpace.cs", ecoSpace.Files());
            Assert.Contains("Properties/AssemblyInfo.cs", ecoSpace.Files());
            // The name is made a CLR name for namespaces and classes.
            Assert.Contains("namespace Shop_1", Text("Shop 1.EcoSpace", "Shop_1EcoSpace.cs"));
            // Xml storage: the object space holds its own provider, with no persistence assembly.
            Assert.Contains("PersistenceMapperSharer", Text("Shop 1.EcoSpace", "Shop_1EcoSpace.Designer.cs"));
            Assert.Contains("new Eco.Persistence.PersistenceMapperXml()", Text("Shop 1.EcoSpace", "Shop_1PMP.Designer.cs"));
            Assert.DoesNotContain("[%", Text("Shop 1.EcoSpace", "Shop_1PMP.Designer.cs"));
            Assert.Equal(new[] { "Shop 1.Model" }, ecoSpace.References);
            Assert.Equal(new[] { "Shop 1.Model", "Shop 1.EcoSpace" }, host.Solution.Find("Shop 1").References);
            Assert.Equal(new[] { "Shop 1.Model.csproj", "Shop 1.EcoSpace.csproj" }, host.Solution.BuildDependencies["Shop 1.csproj"]);
            Assert.Equal(new object[] { host.Solution.Find("Shop 1").get_UniqueName() }, (object[])host.Solution.StartupProjects);
            Assert.Equal(prjBuildActionNone, ecoSpace.FindItem("ReadMe.html").Properties.Values["BuildAction"]);
            // Last, Solution Explorer is collapsed: every project and the items below it.
            Assert.Equal(host.Solution.Projects.Select(p => p.Name), host.SolutionExplorer.Collapsed.Where(c => !c.Contains("/")));
            Assert.Contains("Shop 1.EcoSpace/Properties", host.SolutionExplorer.Collapsed);
            Assert.Contains("Shop 1.EcoSpace/Properties/AssemblyInfo.cs", host.SolutionExplorer.Collapsed);
        }

        static readonly object prjBuildActionNone = VSLangProj.prjBuildAction.prjBuildActionNone;

        [Fact]
        public void PackageNameWithADot_TheObjectSpaceIncludesThePackageByAnIdentifier()
        {
            Run("Shop", form =>
            {
                form.PackageName = "Sales.Core";
                return DialogResult.OK;
            });

            Assert.Contains("private Sales.Core.Sales_CorePackage IncludeEcoPackage_Sales_Core_Sales_CorePackage;", Text("Shop.EcoSpace", "ShopEcoSpace.cs"));
        }

        [Fact]
        public void SqlServerStorageInConsoleServer_ServesTheProviderUnderTheServerName()
        {
            Run("Shop", form =>
            {
                form.Storage = Storage.SqlServer;
                form.Persistence = Persistence.Console;
                return DialogResult.OK;
            });

            Assert.Equal(new[] { "Shop.Model", "Shop.EcoSpace", "Shop", "Shop.PServerConsole" }, host.Solution.Projects.Select(p => p.Name));
            // The object space is a client of the server; it holds no provider of its own.
            Assert.DoesNotContain("ShopPMP.cs", host.Solution.Find("Shop.EcoSpace").Files());
            Assert.Contains("Url = \"tcp://localhost:4242/ShopConsoleServer\"", Text("Shop.EcoSpace", "ShopEcoSpace.Designer.cs"));
            string program = Text("Shop.PServerConsole", "Program.cs");
            Assert.Contains("RegisterWellKnownServiceType(typeof(Shop.ShopPMP), \"ShopConsoleServer\"", program);
            Assert.Contains("new Eco.Persistence.SqlServer.PersistenceMapperSqlServer()", Text("Shop.PServerConsole", "ShopPMP.Designer.cs"));
            Assert.Contains("this.EcoSpaceTypeName = \"Shop.ShopEcoSpace\"", Text("Shop.PServerConsole", "ShopPMP.Designer.cs"));
            Assert.Equal(new[] { "Shop.Model", "Shop.EcoSpace", "Eco.Persistence", "Eco.Persistence.SqlServer, Version=5.0.0.0" },
                host.Solution.Find("Shop.PServerConsole").References);
        }

        [Fact]
        public void AspProject_WebFormsUseTheObjectSpaceAndCompile()
        {
            Run("Shop", form =>
            {
                form.Storage = Storage.Xml;
                form.Persistence = Persistence.Local;
                form.UseWinform = false;
                form.UseASP = true;
                form.UseEDSWebForm = true;
                return DialogResult.OK;
            });

            HostProject asp = host.Solution.Find("Shop");
            Assert.Contains("Images/NextEnabled.gif", asp.Files());
            string[] code = { "WebForm1.aspx.cs", "WebForm1.aspx.designer.cs", "AutoForm.aspx.cs", "AutoForm.aspx.designer.cs" };
            Assert.All(code.Where(f => !f.Contains("designer")), f => Assert.Contains("= new Shop.ShopEcoSpace();", Text("Shop", f)));
            // The readmes name only what their handler holds when it writes them.
            Assert.All(host.Solution.Projects, p => Assert.DoesNotContain("$", Text(p.Name, "ReadMe.html")));
            Assert.Contains("<title>Shop</title>", Text("Shop.EcoSpace", "ReadMe.html"));

            // The code-behind builds against the object space's API (a DefaultEcoSpace of that name here).
            var parameters = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Web.dll",
                typeof(Eco.Handles.DefaultEcoSpace).Assembly.Location, typeof(Eco.ObjectRepresentation.IElement).Assembly.Location });
            var built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                code.Select(f => Text("Shop", f)).Concat(new[] { "namespace Shop { public class ShopEcoSpace : Eco.Handles.DefaultEcoSpace {} }" }).ToArray());
            Assert.Empty(built.Errors);
        }

        [Fact]
        public void CancelledDialog_CreatesNothing()
        {
            Assert.Throws<WizardCancelledException>(() => Run("Shop", form => DialogResult.Cancel));
            Assert.Empty(host.Solution.Projects);
            Assert.False(Directory.Exists(outDir));
            // so does the example given a number that names no persistence
            Assert.Equal(1, VsHost.Program.Main(new[] { outDir, "Xml", "9" }));
            Assert.False(Directory.Exists(outDir));
        }
    }
}
