// Part of the Visual Studio host stand-in (stubs/VsHost): the automation model's option pages
// (DTE.Properties(category, page)), as Tools > Options keeps them. The language's text-editor
// page (TextEditor/Prirara) starts with the editor's defaults for a language: smart indent,
// member lists and parameter tips on, indent and tab size 4, spaces for tabs. See StandIn.
using System.Collections.Generic;

namespace VsHost
{
    public partial class HostDte
    {
        /// <summary>The option pages by "category/page".</summary>
        public readonly Dictionary<string, HostProperties> OptionPages = new Dictionary<string, HostProperties>();

        public EnvDTE.Properties get_Properties(string Category, string Page)
        {
            HostProperties page;
            if (!OptionPages.TryGetValue(Category + "/" + Page, out page))
            {
                OptionPages[Category + "/" + Page] = page = new HostProperties();
                if (Category == "TextEditor")
                {
                    page.Values["IndentStyle"] = 2;
                    page.Values["AutoListMembers"] = true;
                    page.Values["AutoListParams"] = true;
                    page.Values["HideAdvancedMembers"] = false;
                    page.Values["IndentSize"] = (short)4;
                    page.Values["TabSize"] = (short)4;
                    page.Values["InsertTabs"] = false;
                }
                // The task list's comment tokens (Environment/TaskList) as the shell ships them: name:priority.
                if (Category == "Environment" && Page == "TaskList")
                    page.Values["CommentTokens"] = new object[] { "TODO:2", "HACK:2", "UNDONE:2", "UnresolvedMergeConflict:3" };
            }
            return page.Proxy;
        }
    }
}
