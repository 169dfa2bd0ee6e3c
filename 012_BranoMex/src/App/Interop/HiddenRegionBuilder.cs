/*
 * Turns a parsed compilation unit into the collapsible regions the editor shows for a text buffer.
 * The constructor walks the syntax tree depth first through FillRegions. For each qualifying node
 * it builds a hidden text span from the node's visible and hidden neighbours, adjusts that span
 * against the buffer's real lines, and picks the node's initial state from CollapseSettings.
 * CalculatePositions then gives the span absolute offsets, which RegionEntry.Overlaps uses to
 * settle clashes with regions already kept. HiddenRegions only copies out the result.
 */
namespace App.Interop
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.TextManager.Interop;
    using BranoMex.Prirara.Compiler;
    using BranoMex.Prirara.VisualStudio.Utilities;
    using BuildNotifier;

    [ComVisible(false)]
    public class HiddenRegionBuilder
    {
        /// <summary>
        /// Regions kept so far, in tree-walk order; each new candidate is checked against every
        /// entry here.
        /// </summary>
        private List<RegionEntry> FUncollapsedRegionsList;

        /// <summary>
        /// All regions are built here, before HiddenRegions can be read; nothing rebuilds the list
        /// later, so a changed tree or buffer needs a new builder.
        /// </summary>
        public HiddenRegionBuilder(global::ParseTree.CompilationUnit aGlobal, IVsTextLines aTextLines)
        {
            FUncollapsedRegionsList = new List<RegionEntry>();
            FillRegions(aGlobal, aTextLines);
        }

        public NewHiddenRegion[] HiddenRegions
        {
            get
            {
                return RegionListToArray();
            }
        }

        /// <summary>
        /// Each read builds a new array. NewHiddenRegion is a struct, so the array holds copies,
        /// and editing them leaves the stored entries unchanged.
        /// </summary>
        private NewHiddenRegion[] RegionListToArray()
        {
            NewHiddenRegion[] lRegions = new NewHiddenRegion[FUncollapsedRegionsList.Count];
            int I = 0;
            while (I < FUncollapsedRegionsList.Count)
            {
                lRegions[I] = FUncollapsedRegionsList[I].Region;
                I++;
            }

            return lRegions;
        }

        /// <summary>
        /// Each child of aNode yields at most one region, and then its own children are walked,
        /// except where a continue skips both the region and the recursion.
        /// </summary>
        private void FillRegions(global::ParseTree.SyntaxNode aNode, IVsTextLines aTextLines)
        {
            if (aNode != null)
            {
                global::ParseTree.SyntaxNode lCurrent;
                System.Collections.IEnumerator enumerator = aNode.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    lCurrent = (global::ParseTree.SyntaxNode)enumerator.Current;
                    // A node with children is handled only while the int value of
                    // Children.GetState() is below 2; otherwise the node and its whole subtree are
                    // skipped.
                    if ((lCurrent.Children.Count <= 0) || ((int)lCurrent.Children.GetState() < 2))
                    {
                        RegionEntry lUnCollapsedRegion = null;
                        bool lOnlyChildrenToCollapse = true;


                        // A namespace declaration that has a parent gets no region, and its
                        // children are not walked.
                        if (lCurrent.NodeType == global::ParseTree.MessageCode.Namespace)
                            if (((global::ParseTree.NamespaceDeclaration)lCurrent).HasParent)
                                continue;

                        // A region needs either hidden content after the node or a following
                        // visible node to mark where the hidden text stops.
                        if (lCurrent.LastHiddenNode != null || lCurrent.NextVisibleNode != null)
                        {
                            lUnCollapsedRegion = new RegionEntry();
                            // Only region tokens set StartsCollapsed. The flag decides which entry
                            // wins an overlap below and is separate from the initial state chosen
                            // later.
                            if (lCurrent is global::ParseTree.TokenNode)
                                if (((global::ParseTree.TokenNode)lCurrent).Kind == global::ParseTree.ElementKind.Region)
                                    lUnCollapsedRegion.StartsCollapsed = true;

                            //the collapsed region start at the end of the last visible node
                            if (lCurrent.LastVisibleNode != null)
                                lCurrent.LastVisibleNode.EndPoint(out lUnCollapsedRegion.Region.tsHiddenText.iStartLine, out lUnCollapsedRegion.Region.tsHiddenText.iStartIndex, true);
                            else
                            {
                                lCurrent.StartPoint(out lUnCollapsedRegion.Region.tsHiddenText.iStartLine, out lUnCollapsedRegion.Region.tsHiddenText.iStartIndex);
                            }

                            //the collapsed region ends at the end of the last hidden node
                            if (lCurrent.LastHiddenNode != null)
                                lCurrent.LastHiddenNode.EndPoint(out lUnCollapsedRegion.Region.tsHiddenText.iEndLine, out lUnCollapsedRegion.Region.tsHiddenText.iEndIndex, true);
                            else
                            {
                                //the collapsed region end on the next visible node
                                lCurrent.NextVisibleNode.StartPoint(out lUnCollapsedRegion.Region.tsHiddenText.iEndLine, out lUnCollapsedRegion.Region.tsHiddenText.iEndIndex);
                                if (lUnCollapsedRegion.Region.tsHiddenText.iStartLine < lUnCollapsedRegion.Region.tsHiddenText.iEndLine)
                                {
                                    lUnCollapsedRegion.Region.tsHiddenText.iEndLine--;
                                    aTextLines.GetLengthOfLine(lUnCollapsedRegion.Region.tsHiddenText.iEndLine, out lUnCollapsedRegion.Region.tsHiddenText.iEndIndex);
                                }
                                else
                                    continue;
                            }

                            if (lCurrent.IsMultiline)
                            {
                                int lNbrLines;

                                aTextLines.GetLineCount(out lNbrLines);
                                if (lUnCollapsedRegion.Region.tsHiddenText.iEndLine < lNbrLines - 1)
                                {
                                    int lLengthOfEndLine;
                                    aTextLines.GetLengthOfLine(lUnCollapsedRegion.Region.tsHiddenText.iEndLine, out lLengthOfEndLine);
                                    bool lIsEmptyLine = false;
                                    if (lLengthOfEndLine == 0)
                                        lIsEmptyLine = true;
                                    else
                                    {
                                        string lpszText;
                                        aTextLines.GetLineText(lUnCollapsedRegion.Region.tsHiddenText.iEndLine, 0, lUnCollapsedRegion.Region.tsHiddenText.iEndLine, lLengthOfEndLine, out lpszText);
                                        if (lpszText.Trim() == "")
                                            lIsEmptyLine = true;
                                    }

                                    if (lIsEmptyLine)
                                    {
                                        lUnCollapsedRegion.Region.tsHiddenText.iEndLine++;
                                        lUnCollapsedRegion.Region.tsHiddenText.iEndIndex = 0;
                                    }
                                }
                            }


                            // Every CollapseSettings read goes to the registry, and the chain
                            // stops at the first match.
                            bool lCollapseByDefault = false;
                            if ((lCurrent.NodeType == global::ParseTree.MessageCode.Token && ((global::ParseTree.TokenNode)lCurrent).Kind == global::ParseTree.ElementKind.Region && CollapseSettings.Regions)
                                || (lCurrent.NodeType == global::ParseTree.MessageCode.InterfaceSection && CollapseSettings.Interface)
                                || (lCurrent.NodeType == global::ParseTree.MessageCode.ImplementationSection && CollapseSettings.Implementation)
                                || (lCurrent is ContainerNode && CollapseSettings.Declarations)
                                || (lCurrent.NodeType == global::ParseTree.MessageCode.Require && CollapseSettings.RequireBlocks)
                                || (lCurrent.NodeType == global::ParseTree.MessageCode.Ensure && CollapseSettings.EnsureBlocks))
                                lCollapseByDefault = true;
                            else
                            {
                                // An IfDef, IfNDef or If token collapses by default only when its
                                // next sibling is an undefined block and the UndefinedBlocks
                                // setting is on.
                                bool lIsConditional = false;
                                if (lCurrent.NodeType == global::ParseTree.MessageCode.Token)
                                {
                                    global::ParseTree.ElementKind lKind = ((global::ParseTree.TokenNode)lCurrent).Kind;
                                    lIsConditional = (lKind == global::ParseTree.ElementKind.IfDef) || (lKind == global::ParseTree.ElementKind.IfNDef) || (lKind == global::ParseTree.ElementKind.If);
                                }

                                if (lIsConditional && lCurrent.NextSibling(false).NodeType == global::ParseTree.MessageCode.UndefinedBlock && CollapseSettings.UndefinedBlocks)
                                    lCollapseByDefault = true;
                            }

                            // State 0 is the editor's default, shown collapsed; 1 is expanded.
                            if (lCollapseByDefault)
                                lUnCollapsedRegion.Region.dwState = 0;
                            else
                                lUnCollapsedRegion.Region.dwState = 1;

                            lUnCollapsedRegion.Region.pszBanner = lCurrent.BannerText;
                        }

                        if (lUnCollapsedRegion != null)
                        {
                            // Offsets must be set before Overlaps runs, since it compares only
                            // StartOffset and EndOffset.
                            CalculatePositions(ref lUnCollapsedRegion, aTextLines);
                            // A region token evicts each earlier region it overlaps. Any other new
                            // region is dropped at its first overlap, so in that case the earlier
                            // region wins.
                            for (int i = 0; i < FUncollapsedRegionsList.Count; i++)
                            {
                                if (lUnCollapsedRegion.Overlaps(FUncollapsedRegionsList[i]))
                                    if (lUnCollapsedRegion.StartsCollapsed == true)
                                        FUncollapsedRegionsList.RemoveAt(i);
                                    else
                                    {
                                        //remove the new region
                                        lUnCollapsedRegion = null;
                                        break;
                                    }
                            }
                        }

                        if (lUnCollapsedRegion != null)
                        {
                            // Type 1 makes the region collapsible, and behavior 0 leaves expanding
                            // and collapsing to the editor.
                            lUnCollapsedRegion.Region.iType = 1;
                            lUnCollapsedRegion.Region.dwBehavior = 0;
                            lUnCollapsedRegion.Region.dwClient = (IntPtr)1;
                            FUncollapsedRegionsList.Add(lUnCollapsedRegion);
                        }
                        if (lOnlyChildrenToCollapse)
                            FillRegions(lCurrent, aTextLines);
                    }
                }
            }
        }

        private void CalculatePositions(ref RegionEntry aRegion, IVsTextLines aTextLines)
        {
            //this methods calculates the absolute position of the start and end nodes
            //which is needed to know if a new node overlaps an older one
            aTextLines.GetPositionOfLineIndex(aRegion.Region.tsHiddenText.iStartLine, aRegion.Region.tsHiddenText.iStartIndex, out aRegion.StartOffset);
            aTextLines.GetPositionOfLineIndex(aRegion.Region.tsHiddenText.iEndLine, aRegion.Region.tsHiddenText.iEndIndex, out aRegion.EndOffset);
        }

        private class RegionEntry
        {
            public int StartOffset;
            public int EndOffset;
            private bool FUnCollapsedTemp;

            /// <summary>
            /// Nesting and enclosing do not count as overlap; crossing spans and a shared start or
            /// end do. Against an existing span 10..50: 20..40 sets both l1 and l2, so the XOR is
            /// false; 5..60 sets neither; 20..60 sets only l1 and so overlaps; 10..30 overlaps
            /// through l3.
            /// </summary>
            public bool Overlaps(RegionEntry aRegion)
            {
                bool l1 = (StartOffset > aRegion.StartOffset) && (StartOffset < aRegion.EndOffset);
                bool l2 = (EndOffset > aRegion.StartOffset) && (EndOffset < aRegion.EndOffset);
                bool l3 = (StartOffset == aRegion.StartOffset) || (EndOffset == aRegion.EndOffset);
                return (l1 ^ l2) || l3;
            }

            public NewHiddenRegion Region = new NewHiddenRegion();

            public RegionEntry()
            {
            }

            public bool StartsCollapsed
            {
                get { return FUnCollapsedTemp; }
                set { FUnCollapsedTemp = value; }
            }
        }
    }
}
