// Part of the Visual Studio host stand-in (stubs/VsHost): what the package's project upgrader and
// IDE services read and change in an open solution: the solution's file name and projects, the
// public key token and file of a project's references, and text replaced in an open document.
// See HostModel.cs and StandIn.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EnvDTE;

namespace VsHost
{
    public partial class HostSolution
    {
        /// <summary>The solution's .sln file; empty while the solution is not saved.</summary>
        public string FileName = "";

        public Projects get_Projects() { return StandIn.Of<Projects>(this); }

        /// <summary>Solution.Projects: the projects, in the order they were added.</summary>
        public IEnumerator GetEnumerator()
        {
            List<EnvDTE.Project> all = new List<EnvDTE.Project>();
            foreach (HostProject project in Projects)
                all.Add(project.Proxy);
            return all.GetEnumerator();
        }
    }

    public partial class HostProject
    {
        /// <summary>The public key token of a referenced assembly, by reference name; none is "".</summary>
        public readonly Dictionary<string, string> PublicKeyTokens = new Dictionary<string, string>();

        /// <summary>The file a reference resolves to, by reference name (for a project reference, the
        /// other project's output, built or not); an unresolved one is "".</summary>
        public readonly Dictionary<string, string> ReferencePaths = new Dictionary<string, string>();
    }

    public partial class HostReference
    {
        public string get_PublicKeyToken()
        {
            string token;
            return project.PublicKeyTokens.TryGetValue(name, out token) ? token : "";
        }

        public VSLangProj.prjReferenceType get_Type() { return VSLangProj.prjReferenceType.prjReferenceTypeAssembly; }

        public string get_Path()
        {
            string path;
            return project.ReferencePaths.TryGetValue(name, out path) ? path : "";
        }
    }

    public partial class HostDocument
    {
        const int vsFindOptionsMatchCase = (int)vsFindOptions.vsFindOptionsMatchCase;

        /// <summary>Replaces every occurrence of the plain text (ignoring case unless the options
        /// say MatchCase); true when something was replaced.</summary>
        public bool ReplaceText(string findText, string replaceText, int vsFindOptionsValue)
        {
            Regex find = new Regex(Regex.Escape(findText), (vsFindOptionsValue & vsFindOptionsMatchCase) != 0 ? RegexOptions.None : RegexOptions.IgnoreCase);
            string before = Text.ToString();
            Text.Length = 0;
            Text.Append(find.Replace(before, replaceText.Replace("$", "$$")));
            return find.IsMatch(before);
        }
    }
}
