// Part of the Visual Studio host stand-in (stubs/VsHost), the "language" run: the web project
// system's part for 012's contained-language support. A web project hosts the language's
// IntelliSense project (IVsIntellisenseProjectHost: the project file and its hierarchy), adds the
// page's code file to it, and asks it for the language of an .aspx page's code
// (IVsContainedLanguage, GetLanguage); the page's code behind the markup is the page's background
// file (Default.aspx.$$background$$.pas), whose text the web host's page parser writes. See StandIn.
using System;
using System.IO;
using BranoMex.Prirara.VisualStudio.Utilities;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VsHost
{
    public static partial class LanguageJobs
    {
        /// <summary>A page (Default.aspx) in the project's folder with a server script in the language.</summary>
        const string PageCode = "namespace Shop;\n\ninterface\n\ntype\n  TDefaultPage = public partial class(System.Web.UI.Page)\n  protected\n    method Page_Load(sender: Object; e: EventArgs);\n  end;\n\nimplementation\n\nmethod TDefaultPage.Page_Load(sender: Object; e: EventArgs);\nbegin\n  Title := 'Orders';\nend;\n\nend.\n";

        public static void Page(LanguageSession session)
        {
            HostLanguageProject project = ProjectOf(session);
            string page = Path.Combine(project.Automation.Directory, "Default.aspx");
            File.WriteAllText(page, "<%@ Page Language=\"Prirara\" Inherits=\"Shop.TDefaultPage\" %>\n<html><body><form runat=\"server\"></form></body></html>\n");
            WebHost web = new WebHost(project, page);
            IntellisenseProject intellisense = new IntellisenseProject();
            intellisense.Init(StandIn.Of<IVsIntellisenseProjectHost>(web));
            intellisense.StartIntellisenseEngine();
            string provider;
            intellisense.GetCodeDomProviderName(out provider);
            session.Out.WriteLine("intellisense project for {0}: code provider \"{1}\", .pas compilable: {2}", Path.GetFileName(project.FileName), provider,
                intellisense.IsCompilableFile("Orders.pas") == 0 ? "yes" : "no");

            // The page parser's background file: the page's code as the language's document.
            ParseTree.CodeDocument background = project.Info.GetFileModel(page + ".$$background$$.pas", false);
            IVsContainedLanguage language;
            intellisense.GetLanguage(web.Hierarchy, 1, null, out language);
            background.Text = PageCode;
            background.Update();
            Guid service;
            language.GetLanguageServiceID(out service);
            session.Out.WriteLine("page {0}: contained language {1}, language service {2}", Path.GetFileName(page), language.GetType().Name,
                service == typeof(BranoMex.Prirara.VisualStudio.Language.LanguageService).GUID ? "the language's" : service.ToString());
        }

        /// <summary>The web project system as the IntelliSense project's host, and its hierarchy with the page as item 1.</summary>
        class WebHost
        {
            readonly HostLanguageProject project;
            readonly string page;
            public readonly IVsHierarchy Hierarchy;

            public WebHost(HostLanguageProject project, string page)
            {
                this.project = project;
                this.page = page;
                Hierarchy = StandIn.Of<IVsHierarchy>(this, typeof(IVsProject));
            }

            public int GetHostProperty(uint dwPropID, out object pvar)
            {
                pvar = dwPropID == 1 ? (object)project.FileName : dwPropID == 2 ? Hierarchy : null;
                return pvar == null ? unchecked((int)0x80004005) : 0;
            }

            public int GetOutputAssembly(out string pbstrOutputAssembly)
            {
                pbstrOutputAssembly = Path.Combine(Path.GetDirectoryName(project.FileName), "bin", project.AssemblyName + ".dll");
                return 0;
            }

            public int GetMkDocument(uint itemid, out string pbstrMkDocument)
            {
                pbstrMkDocument = itemid == 1 ? page : project.FileName;
                return 0;
            }

            public int GetCanonicalName(uint itemid, out string pbstrName) { return GetMkDocument(itemid, out pbstrName); }
            public int GetProperty(uint itemid, int propid, out object pvar) { return project.GetProperty(itemid, propid, out pvar); }
        }
    }
}
