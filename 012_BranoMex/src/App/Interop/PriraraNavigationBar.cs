/*
 * Supplies the two drop-down lists above a code window: types in combo 0 and members in combo 1.
 * Each time the editor asks for a count, text, image or attribute, the answer is read from
 * FLanguage's FTypesList and FMembersList. Choosing a type makes FLanguage select it and then
 * refreshes the members list through the bar stored by SetDropdownBar. Choosing any entry moves
 * the caret to its node and scrolls the node into view. Once Disconnect clears FLanguage, the
 * callbacks report empty lists; every callback catches and ignores exceptions and returns S_OK.
 */
namespace App.Interop
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using BranoMex.Prirara.Compiler;

    [ComVisible(false)]
    public partial class PriraraNavigationBar : IVsDropdownBarClient
    {
        private IVsCodeWindow FCodeWindow;
        private IVsDropdownBar FDropDownBar;
        private IVsTextView FViewAdapter;
        /// <summary>
        /// Shared by all instances and loaded by the first constructor. If loading fails it stays
        /// an empty list rather than null, so later instances do not retry.
        /// </summary>
        private static ImageList FImages;

        public PriraraNavigationBar(IVsCodeWindow aCodeWin, global::ParseTree.CodeDocument aLanguage)
        {
            FCodeWindow = aCodeWin;
            FCodeWindow.GetPrimaryView(out FViewAdapter);
            FLanguage = aLanguage;

            if (FImages == null)
            {
                FImages = new ImageList();

                try
                {
                    Bitmap lBitmap;
                    // AddStrip cuts the embedded bitmap into 16 by 16 images from left to right,
                    // so a strip 160 pixels wide yields ten images.
                    using (Stream lStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BranoMex.Prirara.VisualStudio.Language.navbar.bmp"))
                    {
                        lBitmap = new Bitmap(lStream);
                    }

                    FImages.ImageSize = new Size(16, 16);
                    FImages.Images.AddStrip(lBitmap);
                }
                catch (Exception E)
                {
                }
            }
        }

        /// <summary>
        /// Each callback checks FLanguage first, so after this they fall back to empty or default
        /// results.
        /// </summary>
        public void Disconnect()
        {
            FLanguage = null;
        }

        #region IVsDropdownBarClient Members

        /// <summary>
        /// Counts are the list sizes at the moment of the call. The image list handle is returned
        /// even when FLanguage is null.
        /// </summary>
        public int GetComboAttributes(int iCombo, out uint cEntries, out uint attr, out IntPtr imageList)
        {
            cEntries = 0;
            attr = 0;

            if (FLanguage != null)
            {
                try
                {
                    switch (iCombo)
                    {
                        case 0: // Types
                            cEntries = (uint)FLanguage.FTypesList.Count;
                            attr |= (uint)(DROPDOWNENTRYTYPE.ENTRY_TEXT | DROPDOWNENTRYTYPE.ENTRY_IMAGE);
                            break;

                        case 1: // Members
                            cEntries = (uint)FLanguage.FMembersList.Count;
                            attr |= (uint)(DROPDOWNENTRYTYPE.ENTRY_TEXT | DROPDOWNENTRYTYPE.ENTRY_IMAGE);
                            break;
                    }
                }
                catch (Exception E)
                {
                }
            }

            imageList = FImages.Handle;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Tip texts come from resources; any other combo number leaves tipText null.
        /// </summary>
        public int GetComboTipText(int iCombo, out string tipText)
        {
            tipText = null;
            try
            {
                switch (iCombo)
                {
                    case 0:
                        tipText = BranoMex.Prirara.VisualStudio.Properties.Resources.strTypes;
                        break;
                    case 1:
                        tipText = BranoMex.Prirara.VisualStudio.Properties.Resources.strMembers;
                        break;
                }
            }
            catch (Exception E)
            {
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// iIndex is not consulted, so graying applies to every member entry at once.
        /// </summary>
        public int GetEntryAttributes(int iCombo, int iIndex, out uint attr)
        {
            attr = 0;
            if (FLanguage != null)
            {
                try
                {
                    switch (iCombo)
                    {
                        case 0: // Types
                            break;

                        case 1: // Members
                            if (FLanguage.MembersGrayed)
                                attr |= (uint)(DROPDOWNFONTATTR.FONTATTR_GRAY);
                            break;
                    }
                }
                catch
                {
                }
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// -1 means no image. A valid entry uses its NodeType as an index into the image strip, so
        /// a NodeType with value 5 picks the sixth image.
        /// </summary>
        public int GetEntryImage(int iCombo, int iIndex, out int index)
        {
            index = -1;
            if (FLanguage != null)
            {
                try
                {
                    switch (iCombo)
                    {
                        case 0: // Types
                            if ((iIndex >= 0) && (FLanguage.FTypesList != null) && (iIndex < FLanguage.FTypesList.Count))
                                index = (int)FLanguage.FTypesList[iIndex].NodeType;
                            break;

                        case 1: // Members
                            if ((iIndex >= 0) && (FLanguage.FMembersList != null) && (iIndex < FLanguage.FMembersList.Count))
                                index = (int)FLanguage.FMembersList[iIndex].NodeType;
                            break;
                    }
                }
                catch
                {
                }
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Index -1 (nothing selected) shows an empty string; an out-of-range index keeps the
        /// resource's unknown text.
        /// </summary>
        public int GetEntryText(int iCombo, int iIndex, out string ppszText)
        {
            ppszText = BranoMex.Prirara.VisualStudio.Properties.Resources.strunknown;
            if (FLanguage != null)
            {
                try
                {
                    if (iIndex == -1)
                    {
                        ppszText = "";
                        return VSConstants.S_OK;
                    }

                    switch (iCombo)
                    {
                        case 0: // Types
                            if ((iIndex >= 0) && (iIndex < FLanguage.FTypesList.Count))
                                ppszText = FLanguage.FTypesList[iIndex].Text;
                            break;

                        case 1: // Members
                            if ((iIndex >= 0) && (iIndex < FLanguage.FMembersList.Count))
                                ppszText = FLanguage.FMembersList[iIndex].Text;
                            break;
                    }
                }
                catch
                {
                }
            }

            return VSConstants.S_OK;
        }

        public int OnComboGetFocus(int iCombo)
        {
            return VSConstants.S_OK;
        }

        public int OnItemChosen(int aCombo, int iIndex)
        {
            if (FLanguage != null)
            {
                try
                {
                    global::ParseTree.SyntaxNode lSelection = null;
                    // The text manager service is fetched through the code window acting as an OLE
                    // service provider.
                    ServiceProvider lSP = new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)FCodeWindow);
                    IVsTextManager lTextMgr = lSP.GetService(typeof(SVsTextManager)) as IVsTextManager;
                    switch (aCombo)
                    {
                        case 0:
                            // SelectType lets FLanguage rebuild the members for the chosen type.
                            // RefreshCombo(1, -1) then redraws the members combo with no entry
                            // selected, and it does so even when iIndex is below 0.
                            if (iIndex >= 0)
                                FLanguage.SelectType(((SyntaxTree.NavigationEntry)FLanguage.FTypesList[iIndex]).Node);
                            FDropDownBar.RefreshCombo(1, -1);
                            if (iIndex >= 0)
                                lSelection = ((SyntaxTree.NavigationEntry)FLanguage.FTypesList[iIndex]).Node;
                            break;
                        case 1:
                            if (iIndex >= 0)
                                lSelection = ((SyntaxTree.NavigationEntry)FLanguage.FMembersList[iIndex]).Node;
                            break;
                    }

                    if (lSelection != null)
                    {
                        if (lSelection is NamedCodeNode)
                            if (lSelection.Type.ParentUnit.Root != null)
                            {
                                string lMemberNameToFind = "";
                                NamedCodeNode lNamedNode = (NamedCodeNode)lSelection;
                                ContainerNode lContainer = lSelection.GetContainer();
                                // The member is looked up by its container name, qualified with
                                // the parent namespace name when there is one; a nameless method
                                // (a constructor) by its container name alone. A class's name is the one its
                                // implementations are qualified with (Scope.MethodQualifier: a generic one's with its parameters, Box<T>).
                                string lContainerName = lContainer is global::ParseTree.Scope ? ((global::ParseTree.Scope)lContainer).MethodQualifier : lContainer.Name;
                                // Traced: a container named Box<T> whose namespace has a parent
                                // named N gives "Box<T>.N". With no parent, or no namespace name,
                                // it gives just "Box<T>". When FindMember finds nothing, the
                                // chosen node is kept.
                                if (lNamedNode.Namespace.Parent == null || lNamedNode.Namespace.Name == null)
                                    lMemberNameToFind = lContainerName;
                                else
                                    lMemberNameToFind = lContainerName + "." + lNamedNode.Namespace.Parent.Name;

                                ClassMemberNode lChildMember = ((global::ParseTree.SyntaxNode)lSelection.Type.ParentUnit.Root).FindMember(lNamedNode.Namespace,
                                  lMemberNameToFind, false, FLanguage.FGeneralCompilerError);
                                if (lChildMember != null)
                                    lSelection = lChildMember;
                            }

                        IVsTextView lTextView;
                        FCodeWindow.GetPrimaryView(out lTextView);

                        IVsTextLines lBuffer;
                        lTextView.GetBuffer(out lBuffer);

                        Guid logType = Microsoft.VisualStudio.VSConstants.LOGVIEWID_TextView;

                        // The start point is read after any swap above, so the span to show begins
                        // at the found member.
                        SyntaxTree.TextPosition lPoint = lSelection.GetStartPoint();

                        int lEndLine;
                        int lEndIdx;
                        SyntaxTree.TextPosition lEndPoint;

                        // With an implementation, the caret goes to column 0 of the
                        // implementation's first line and the span stretches to the
                        // implementation's end. Otherwise the caret and the span both come from
                        // the selected node.
                        if ((lSelection is ClassMemberNode) && (((ClassMemberNode)lSelection).Implementation != null))
                        {
                            lEndLine = ((global::ParseTree.SyntaxNode)((ClassMemberNode)lSelection).Implementation).Info.StartLine;
                            lEndIdx = 0;
                            lEndPoint = ((global::ParseTree.SyntaxNode)((ClassMemberNode)lSelection).Implementation).GetEndPoint();
                        }
                        else
                        {
                            lEndLine = lSelection.Info.StartLine;
                            lEndIdx = lSelection.Info.StartColumn;
                            lEndPoint = lSelection.GetEndPoint();
                        }

                        // Start and end are equal, so this only moves the caret without selecting
                        // text; EnsureSpanVisible then scrolls so that lPoint to lEndPoint is on
                        // screen.
                        lTextMgr.NavigateToLineAndColumn(
                            lBuffer,
                            ref logType, lEndLine, lEndIdx, lEndLine, lEndIdx);
                        var lSpan = new TextSpan();
                        lSpan.iStartIndex = lPoint.Column;
                        lSpan.iStartLine = lPoint.Line;
                        lSpan.iEndIndex = lEndPoint.Column;
                        lSpan.iEndLine = lEndPoint.Line;
                        lTextView.EnsureSpanVisible(lSpan);
                    }
                }
                catch (Exception E)
                {
                }
            }

            return VSConstants.S_OK;
        }

        public int OnItemSelected(int iCombo, int iIndex)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Must run before a type is chosen, because OnItemChosen refreshes the members combo
        /// through this reference.
        /// </summary>
        public int SetDropdownBar(IVsDropdownBar pDropdownBar)
        {
            FDropDownBar = pDropdownBar;
            return VSConstants.S_OK;
        }

        #endregion
    }
}
