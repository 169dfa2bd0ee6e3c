// Stand-in for Visual Studio's resource custom tool (ResXFileCodeGenerator, a single-file generator
// of the shell, not in this code), which the language's project system creates by its class id for
// a .resx file's "Run Custom Tool": it reads the resources of the input and writes their typed
// access class through the code provider its site gives for the project's language (System.Design's
// StronglyTypedResourceBuilder over the provider). See HostLanguageProject.GetGenerator.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.VisualStudio.Designer.Interfaces;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public class HostResXGenerator : IVsSingleFileGenerator, IObjectWithSite
    {
        public static readonly Guid Clsid = new Guid("5f1a3e4c-8d3b-4a7e-9c55-2e0f6a1b7d21");
        object site;

        public void SetSite(object pUnkSite) { site = pUnkSite; }
        public void GetSite(ref Guid riid, out IntPtr ppvSite) { ppvSite = Marshal.GetIUnknownForObject(site); }

        public int DefaultExtension(out string pbstrDefaultExtension)
        {
            pbstrDefaultExtension = ".Designer.pas";
            return 0;
        }

        public int Generate(string wszInputFilePath, string bstrInputFileContents, string wszDefaultNamespace, IntPtr[] rgbOutputFileContents, out uint pcbOutput, IVsGeneratorProgress pGenerateProgress)
        {
            Hashtable resources = new Hashtable();
            using (ResXResourceReader reader = new ResXResourceReader(new StringReader(bstrInputFileContents)))
                foreach (DictionaryEntry entry in reader)
                    resources[entry.Key] = entry.Value;
            IVSMDCodeDomProvider wrapper = (IVSMDCodeDomProvider)new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)site).GetService(typeof(IVSMDCodeDomProvider));
            CodeDomProvider provider = (CodeDomProvider)wrapper.CodeDomProvider;
            string[] unmatched;
            CodeCompileUnit unit = System.Resources.Tools.StronglyTypedResourceBuilder.Create(resources, Path.GetFileNameWithoutExtension(wszInputFilePath), wszDefaultNamespace, provider, true, out unmatched);
            StringWriter code = new StringWriter();
            provider.GenerateCodeFromCompileUnit(unit, code, new CodeGeneratorOptions());
            byte[] bytes = Encoding.UTF8.GetBytes(code.ToString());
            rgbOutputFileContents[0] = Marshal.AllocCoTaskMem(bytes.Length);
            Marshal.Copy(bytes, 0, rgbOutputFileContents[0], bytes.Length);
            pcbOutput = (uint)bytes.Length;
            return 0;
        }
    }
}
