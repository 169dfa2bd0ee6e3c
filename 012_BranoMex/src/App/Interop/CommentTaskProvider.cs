/*
 * Turns the task-list comment tokens configured in the IDE into comment tasks for a compiled file.
 * The token list and priorities are read once when the type is first used, and again whenever the
 * task list reports that comment token settings changed. ProcessDocument clears the per-pass flag
 * and resets task flags, then walks the syntax tree of a compilation result, adding or updating a
 * task for each matching comment. Afterwards it removes stale tasks and calls Done only if
 * something changed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE;

namespace App.Interop
{
    public class CommentTaskProvider : TaskProviderBase, EditorBase, IVsTaskListEvents
    {
        #region Fields

        /// <summary>
        /// Set when a pass adds or updates a task or removes stale ones; it decides whether
        /// ProcessDocument calls Done.
        /// </summary>
        private bool m_gotTask = false;

        #endregion

        #region Initialize/Dispose the callback object

        protected override Guid GetProviderGuid()
        {
            return new Guid("{939FE3F8-713E-4cbf-8BAC-A7A4A56AA7F6}");
        }

        protected override String GetProviderName()
        {
            return "PriraraCommentTaskProvider";
        }

        #endregion

        #region static stuff

        /// <summary>
        /// Maps each comment token to its task priority. Keys compare ignoring case, so a token
        /// listed twice with different casing keeps the priority of its last entry.
        /// </summary>
        static Dictionary<string, VSTASKPRIORITY> lCommentMatch = new Dictionary<string, VSTASKPRIORITY>(StringComparer.InvariantCultureIgnoreCase);
        static Regex theRegex;

        /// <summary>
        /// Rebuilds the token map from the CommentTokens setting, whose entries have the form
        /// token:priority. Priorities 1, 2 and 3 map to high, normal and low; a token with any
        /// other value is left out.
        /// </summary>
        static void readComments()
        {
            Properties p = ((_DTE)ShellServices.Dte).get_Properties("Environment", "TaskList");
            Property tl = p.Item("CommentTokens");
            object[] ar = tl.Value as object[];
            lCommentMatch.Clear();
            foreach (object s in ar)
            {
                string[] tr = s.ToString().Split(':');
                string com = tr[0];
                switch (tr[1])
                {
                    case "1": lCommentMatch[com] = VSTASKPRIORITY.TP_HIGH; break;
                    case "2": lCommentMatch[com] = VSTASKPRIORITY.TP_NORMAL; break;
                    case "3": lCommentMatch[com] = VSTASKPRIORITY.TP_LOW; break;
                }
            }
            var sb = new StringBuilder(@"//\s*(?<token>");
            bool first = true;
            foreach (string s in lCommentMatch.Keys)
            {
                if (first)
                  first = false;
                else
                   sb.Append('|');
                sb.Append(s);
            }
            sb.Append(@")(?<comment>[:\s].+$)");
            theRegex = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }

        static CommentTaskProvider()
        {
            readComments();
        }

        #endregion

        #region TaskProviderBase implementation

        /// <summary>
        /// Walks the tree depth first. A comment node or list node is matched against every token
        /// and is not descended into; other nodes recurse into their children, and a null node is
        /// skipped.
        /// </summary>
        private void processNode(global::ParseTree.SyntaxNode n)
        {
            // 009 makes a "//" comment a Comment node only before a member; elsewhere a ListNode (Value117).
            if (n.NodeType == global::ParseTree.MessageCode.Comment || n is global::ParseTree.ListNode)
            {
                string sss = n.GetString(true).Trim();
                foreach (var item in lCommentMatch.Keys)
                {
                    if (sss.StartsWith("// " + item))
                    {
                        int line, col;
                        n.GetStartPosition(out line, out col);
                        int line2, col2;
                        n.GetEndPosition(out line2, out col2, true);
                        sss = sss.Substring(3).Trim();
                        // The task spans the node's start to end position; m_gotTask is set only
                        // when AddOrUpdateTask returns true.
                        if (AddOrUpdateTask(this, MARKERTYPE.MARKER_COMPILE_ERROR, true, lCommentMatch[item], line, col, line2, col2, sss, false, n.UnitInfo.CompilationInfo.Filename, null, VSTASKCATEGORY.CAT_COMMENTS, 0, "", n.UnitInfo.CompilationInfo.Project.Filename, true))
                            m_gotTask = true;
                    }
                }
            }
            else if (n != null)
                foreach (global::ParseTree.SyntaxNode cn in n)
                    processNode(cn);
        }
        #endregion

        #region IVsTaskListEvents Members

        /// <summary>
        /// Reloads the tokens when the task list reports a change, so later passes use the new set;
        /// 0 is returned as the success code.
        /// </summary>
        public int OnCommentTaskInfoChanged()
        {
            readComments();
            return 0;
        }

        #endregion

        #region EditorBase implementation

        /// <summary>
        /// ResetTaskFlags runs before the walk and RemoveStaleTasks after it. Done is called only
        /// when the walk or the removal reported a change, and the method returns false in every
        /// case.
        /// </summary>
        public bool ProcessDocument(CompilationResult result)
        {
            m_gotTask = false;
            ResetTaskFlags();

            processNode(result);

            if (RemoveStaleTasks()) m_gotTask = true;
            if (m_gotTask)
                Done();

            return false;
        }

        #endregion
    }
}
