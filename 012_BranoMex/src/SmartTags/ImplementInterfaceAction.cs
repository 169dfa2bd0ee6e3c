/*
 * Offers a smart tag that implements an interface's members when the user hovers over a class
 * declaration. Register subscribes MarkInterfaceMembers to the owner's HoverMarker event. On
 * hover, that handler loads each ancestor reference. For every one that loads as an interface, it
 * creates a line marker over the reference text, a SmartTag, and an action holding the loaded
 * interface. Execute later passes the marked declaration and that interface to
 * Buffer.ImplementInterface.
 */
using System;
using Microsoft.VisualStudio.TextManager.Interop;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;
using TypeNode = ParseTree.Scope; // the hovered class declaration; its ancestors are TypeRefNode (ParseTree.IReturnReference), each loaded as a MetaType

namespace SmartTags
{
  public partial class ImplementInterfaceAction : SmartTagCommand
  {
    /// <summary>
    /// The loaded interface that Execute passes to ImplementInterface.
    /// </summary>
    private MetaType mImplementedType;
    protected static void MarkInterfaceMembers(object sender, SmartTagEventArgs e)
    {
      IVsTextLineMarker[] plm = new IVsTextLineMarker[1];
      TextPosition staloc_start, staloc_end;
      int iStart, iEnd;

      var loader = ((TextMarkerClient)sender).Buffer.Document.mScopeLoader;

      // A declaration with no ancestor list gets no tags.
      if (((TypeNode)e.Marker).Ancestors != null)
      {
        for (int i = 0; i <= (((TypeNode)e.Marker).Ancestors.Items.Count - 1); ++i)
        {
          // A ByRefParamException skips only the current ancestor; other exceptions propagate.
          try
          {
            MetaType ei = loader.LoadExpectation((TypeRefNode)((TypeNode)e.Marker).Ancestors.Items.get_Entry(i));
            // No break follows, so a class listing two interfaces gets two tags on one hover.
            if (ei != null && ei.IsInterface)
            {
              // The marker covers the reference from its start point to one column before its end
              // point; the two buffer positions below measure the same reference.
              staloc_start = ((TypeNode)e.Marker).Ancestors.Items.get_Entry(i).GetStartPoint();
              staloc_end = ((TypeNode)e.Marker).Ancestors.Items.get_Entry(i).GetEndPoint(true);
              ((TextMarkerClient)sender).TextLines.CreateLineMarker(23, staloc_start.line, staloc_start.column, staloc_end.line, staloc_end.column - 1, (IVsTextMarkerClient)(TextMarkerClient)sender, plm);

              SmartTag hl = new SmartTag((TextMarkerClient)sender, plm[0]);
              ((TextMarkerClient)sender).TextLines.GetPositionOfLineIndex(staloc_start.line, staloc_start.column, out iStart);
              ((TextMarkerClient)sender).TextLines.GetPositionOfLineIndex(staloc_end.line, staloc_end.column, out iEnd);
              // ContextEnd stores a length: start 200 and end 215 give ContextEnd 15.
              hl.ContextStart = iStart;
              hl.ContextEnd = iEnd - iStart;

              ImplementInterfaceAction chl = new ImplementInterfaceAction()
              {
                Document = e.Marker,
                Parent = (TypeRefNode)((TypeNode)e.Marker).Ancestors.Items.get_Entry(i),
                ImplementedType = ei,
                Buffer = ((TextMarkerClient)sender).Buffer
              };
              hl.AddCommand(chl);
              ((TextMarkerClient)sender).Markers.Add(hl);
            }
          }
          catch (ByRefParamException)
          {
          }
          catch (Exception)
          {
            throw;
          }
        }
      }
    }
    public ImplementInterfaceAction()
    {
      CommandText = BranoMex.Prirara.VisualStudio.Properties.Resources.strImplement_interface_members;
    }
    /// <summary>
    /// Each call adds another handler to the owner's HoverMarker event.
    /// </summary>
    public static void Register(TextMarkerClientEventArgs e)
    {
      e.Owner.HoverMarker += new NotifyEventHandler(MarkInterfaceMembers);
    }
    public override void Execute(SmartTag Token)
    {
      mBuffer.ImplementInterface(mDocument, mImplementedType);
    }

    public MarkerItem Document
    {
      get
      {
        return mDocument;
      }
      set
      {
        mDocument = value;
      }
    }
    public TypeRefNode Parent
    {
      get
      {
        return mParent;
      }
      set
      {
        mParent = value;
      }
    }
    public MetaType ImplementedType
    {
      get
      {
        return mImplementedType;
      }
      set
      {
        mImplementedType = value;
      }
    }
    public BufferUtil Buffer
    {
      get
      {
        return mBuffer;
      }
      set
      {
        mBuffer = value;
      }
    }
  }
}
