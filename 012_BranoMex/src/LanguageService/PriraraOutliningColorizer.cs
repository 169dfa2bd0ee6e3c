/*
 * Holds two editor helpers. PrefixComparer orders names so that the configured system namespaces
 * come first. LineColorizer colours each line of a contained buffer: for every character it finds
 * the syntax node at the matching position in the primary source and uses that node's colour
 * attribute.
 */
namespace LanguageService
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.TextManager.Interop;
    using BranoMex.Prirara.Compiler;

    public class PrefixComparer : IComparer<string>
    {
        /// <summary>
        /// Returns the index of the first list entry that equals aText or is a dotted prefix of it,
        /// ignoring case, and -1 when none matches. "Systemx" does not match "System" because the
        /// dot is required.
        /// </summary>
        private int IndexOfNamespaceInList(string aText)
        {
            int lActualNsIdx = -1;
            for (int i = 0; i <= (SettingsStore.SystemNamespaces.Count - 1); i++)
            {
                if (aText.StartsWith(SettingsStore.SystemNamespaces[i] + ".", StringComparison.InvariantCultureIgnoreCase) || (String.Compare(aText, SettingsStore.SystemNamespaces[i], StringComparison.InvariantCultureIgnoreCase) == 0))
                    return i;
            }

            return lActualNsIdx;
        }

        /// <summary>
        /// With SystemAtTop on and SystemNamespaces set to System then Microsoft, the names Foo,
        /// Microsoft.Win32 and System.IO sort as System.IO, Microsoft.Win32, Foo. Matched names
        /// come first, in list order. Names matching the same entry, and pairs with no match, are
        /// ordered by case-insensitive text.
        /// </summary>
        public int Compare(string aNode1, string aNode2)
        {
            if (SettingsStore.SystemAtTop)
            {
                string lNode1 = aNode1.ToString().ToLowerInvariant();
                string lNode2 = aNode2.ToString().ToLowerInvariant();
                int lNes1Idx = IndexOfNamespaceInList(lNode1);
                int lNes2Idx = IndexOfNamespaceInList(lNode2);
                if (lNes1Idx != -1)
                {
                    if (lNes2Idx != -1)
                    {
                        //we sort first by order namespace order
                        if (lNes1Idx < lNes2Idx)
                            return -1;
                        else
                        {
                            if (lNes1Idx > lNes2Idx)
                                return 1;
                            else
                                return CaseInsensitiveComparer.DefaultInvariant.Compare(aNode1, aNode2);
                        }
                    }
                    else
                        return -1;
                }
                else
                {
                    if (lNes2Idx != -1)
                        return 1;
                }
            }

            return CaseInsensitiveComparer.DefaultInvariant.Compare(aNode1, aNode2);
        }
    }

    public class LineColorizer : IVsColorizer
    {
        private ContainedLanguage FLanguage;

        public LineColorizer(ContainedLanguage aLanguage)
        {
            FLanguage = aLanguage;
        }

        #region IVsColorizer Members

        public void CloseColorizer()
        {
        }

        /// <summary>
        /// Returns the state at the end of the line: the last node's colour attribute when that
        /// node continues past this line, otherwise 0.
        /// </summary>
        public int ColorizeLine(int aColorLine, int aLength, IntPtr aText, int aState, uint[] colorAttributes)
        {
            int lState = 0;
            int I;
            string lLexeme = null;
            global::ParseTree.SyntaxNode lCachedNode = null;
            lLexeme = (Marshal.PtrToStringAuto(aText)).Substring(0, aLength);
            SyntaxTree.TextPosition lPosition = new SyntaxTree.TextPosition();
            // Attributes are zeroed first, so an unmapped line or an exception leaves the whole
            // line in colour 0.
            for (int k = 0; k < colorAttributes.Length; k++)
                colorAttributes[k] = 0;
            try
            {
                // The line is located in the primary buffer, and lStart is where this text begins
                // there; every lookup below uses primary coordinates.
                I = FLanguage.FindLineInPrimary(aColorLine, lLexeme);
                if (I != -1)
                {
                    int lStart = FLanguage.IndexOfInSecondaryLine(I, lLexeme, aLength);
                    lPosition.Line = I;
                    if (FLanguage.SourceBuffer != null)
                    {
                        global::ParseTree.CompilationUnit lRoot = FLanguage.SourceBuffer.RootNode;
                        if (lRoot != null)
                        {
                            for (int k = 0; k < aLength; k++)
                            {
                                lPosition.Column = k + lStart;
                                // The last found node is reused while it still contains the
                                // position, so a run of characters inside one node costs one tree
                                // search.
                                if ((lCachedNode == null) || !lCachedNode.Contains(lPosition))
                                    lCachedNode = ((global::ParseTree.SyntaxNode)lRoot).Find(lPosition, false);
                                if (lCachedNode != null)
                                    colorAttributes[k] = (uint)lCachedNode.Info.ColorAttribute;
                            }

                            if ((lCachedNode != null) && (lCachedNode.GetEndLine(true) > I))
                                lState = (int)lCachedNode.Info.ColorAttribute;
                            else
                                lState = 0;
                        }
                    }
                }
            }
            catch (Exception /*E*/)
            {
                lState = 0;
            }

            return lState;
        }

        public int GetStartState(out int startState)
        {
            startState = 0;
            return VSConstants.S_OK;
        }

        public int GetStateAtEndOfLine(int line, int length, IntPtr text, int state)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// 0 tells the editor that this colorizer needs no state maintenance.
        /// </summary>
        public int GetStateMaintenanceFlag(out int stateMaintenance)
        {
            stateMaintenance = 0;
            return VSConstants.S_OK;
        }

        #endregion
    }
}
