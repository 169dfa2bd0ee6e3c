/*
 * Offers a smart tag that implements a parent's abstract members when the user hovers over a class
 * declaration. Register subscribes MarkAbstractMembers to the owner's HoverMarker event. On hover,
 * that handler loads each ancestor reference in order. It stops at the first one that is not an
 * interface and has implementable parent members, and marks that reference's text with a line
 * marker and a SmartTag carrying this action. Execute later passes the marked declaration and the
 * loaded parent type to Buffer.ImplementAbstractMembers.
 */
using System;
using Microsoft.VisualStudio.TextManager.Interop;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;
using TypeNode = ParseTree.Scope; // the hovered class declaration; its ancestors are TypeRefNode (ParseTree.IReturnReference), each loaded as a MetaType

namespace SmartTags
{
  public partial class ImplementAbstractAction : SmartTagCommand
  {
    /// <summary>
    /// The loaded parent type whose members Execute implements.
    /// </summary>
    private MetaType mAbstractType;
    protected static void MarkAbstractMembers(object sender, SmartTagEventArgs e)
    {
      IVsTextLineMarker[] plm = new IVsTextLineMarker[1];
      TextPosition staloc_start, staloc_end;
      int iStart, iEnd;

      var loader = ((TextMarkerClient)sender).Buffer.Document.mScopeLoader;

      if (((TypeNode)e.Marker).Ancestors != null)
      {
        // Walks the ancestors in declaration order, so an interface listed before the base class
        // is simply passed over.
        for (int i = 0; i <= (((TypeNode)e.Marker).Ancestors.Items.Count - 1); ++i)
        {
          // A ByRefParamException skips only the current ancestor and the loop goes on; other
          // exceptions propagate.
          try
          {
            MetaType ei = loader.LoadExpectation((TypeRefNode)((TypeNode)e.Marker).Ancestors.Items.get_Entry(i));
            if (ei != null && !ei.IsInterface && ei.HasImplementableParentMembers)
            {
              // The marker runs from the ancestor's start point to one column before its end
              // point.
              staloc_start = ((TypeNode)e.Marker).Ancestors.Items.get_Entry(i).GetStartPoint();
              staloc_end = ((TypeNode)e.Marker).Ancestors.Items.get_Entry(i).GetEndPoint(true);
              ((TextMarkerClient)sender).TextLines.CreateLineMarker(23, staloc_start.line, staloc_start.column, staloc_end.line, staloc_end.column - 1, (IVsTextMarkerClient)(TextMarkerClient)sender, plm);

              SmartTag hl = new SmartTag((TextMarkerClient)sender, plm[0]);
              ((TextMarkerClient)sender).TextLines.GetPositionOfLineIndex(staloc_start.line, staloc_start.column, out iStart);
              ((TextMarkerClient)sender).TextLines.GetPositionOfLineIndex(staloc_end.line, staloc_end.column, out iEnd);
              // ContextEnd stores the span's length rather than its end position: positions 40 and
              // 52 give 12.
              hl.ContextStart = iStart;
              hl.ContextEnd = iEnd - iStart;

              ImplementAbstractAction chl = new ImplementAbstractAction()
              {
                Document = e.Marker,
                Parent = (TypeRefNode)((TypeNode)e.Marker).Ancestors.Items.get_Entry(i),
                AbstractType = ei,
                Buffer = ((TextMarkerClient)sender).Buffer
              };
              hl.AddCommand(chl);
              ((TextMarkerClient)sender).Markers.Add(hl);
              // At most one tag is added per hover, even when several ancestors qualify.
              break;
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
    public ImplementAbstractAction()
    {
      CommandText = BranoMex.Prirara.VisualStudio.Properties.Resources.strImplement_abstract_members_of_parent;
    }
    public static void Register(TextMarkerClientEventArgs e)
    {
      e.Owner.HoverMarker += new NotifyEventHandler(MarkAbstractMembers);
    }
    public override void Execute(SmartTag Token)
    {
      mBuffer.ImplementAbstractMembers(mDocument, mAbstractType);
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
    public MetaType AbstractType
    {
      get
      {
        return mAbstractType;
      }
      set
      {
        mAbstractType = value;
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
