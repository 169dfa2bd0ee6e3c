/*
 * Offers a smart tag that adds generic constraints when the user hovers over a class declaration.
 * Register subscribes MarkParentConstraints to the owner's HoverMarker event. On hover, that
 * handler loads each ancestor reference of the hovered type. For each one of GenericParam kind, it
 * maps every generic parameter onto the base class's existing parameter and turns its reference,
 * constructor and type constraints into text such as "T is class". Each ancestor that yields at
 * least one proposal gets a line marker, a SmartTag and an action holding the proposals. Execute
 * later hands the marked declaration and those proposals to Buffer.AddConstraint.
 */
using System;
using System.Collections.Specialized;
using Microsoft.VisualStudio.TextManager.Interop;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;
using TOM = BranoMex.Prirara.Compiler.Tom;
using TypeNode = ParseTree.Scope; // the hovered class declaration, as in ImplementInterfaceAction


namespace SmartTags
{
  public partial class AddParentConstraintAction : SmartTagCommand
  {
    /// <summary>
    /// The proposed constraint texts captured when the tag is built, passed unchanged to
    /// AddConstraint.
    /// </summary>
    private StringCollection mConstraints;
    protected static void MarkParentConstraints(object sender, SmartTagEventArgs e)
    {
      IVsTextLineMarker[] plm = new IVsTextLineMarker[1];
      TextPosition staloc_start, staloc_end;
      int iStart, iEnd;

      // sender must be a TextMarkerClient; its buffer's document supplies the loader used for
      // every lookup below.
      var loader = ((TextMarkerClient)sender).Buffer.Document.mScopeLoader;

      if (((TypeNode)e.Marker).Ancestors != null)
      {
        // The hovered node's inherits list is loaded once, and the existing generic parameters are
        // looked up in it.
        var baseclass = loader.LoadExpectation(TOM.ExpectationConsts.CreateImmutableList(((ContainerNode)e.Marker).sourceInherits));

        for (int i = 0; i <= ((TypeNode)e.Marker).Ancestors.Items.Count - 1; ++i)
        {
          // A ByRefParamException skips only the current ancestor; any other exception propagates
          // out of the hover handler.
          try
          {
            TOM.Expectation item = loader.LoadExpectation((TypeRefNode)((TypeNode)e.Marker).Ancestors.Items.get_Entry(i));
            if (item != null && item.Kind == TOM.ExpectationKind.GenericParam)
            {
              item = item.GenInstType;
              StringCollection proposedConstraints = new StringCollection();
              for (int j = 0; j < item.GenParamCount; ++j)
              {
                TOM.ExpectationGenericParam param = item.GetGenParam(j);
                // Only parameters that resolve to an existing Type-kind parameter contribute text.
                TOM.Expectation existing = loader.GetExistingGenericParameterFor(baseclass, param);
                if (existing != null && existing.Kind == TOM.ExpectationKind.Type)
                {
                  string pname = existing.BaseName;

                  // For a parameter named "T" that is a reference type, has a constructor and is
                  // constrained to System.ValueType, the proposals are "T is class", "T has
                  // constructor" and "T is record".
                  if (param.IsReference)
                    proposedConstraints.Add(pname + " is class");
                  if (param.HasConstructor(TOM.SpecialMethod.Constructor))
                    proposedConstraints.Add(pname + " has constructor");

                  for (int k = 0; k < param.ConstraintCount; ++k)
                  {
                    TOM.Expectation constraint = param.GetConstraint(k);
                    if (constraint != null)
                      if (constraint.FullName == "System.ValueType")
                        proposedConstraints.Add(pname + " is record");
                      else
                        proposedConstraints.Add(pname + " is " + TOM.ExpressionUtils.LocalNameNoProj(constraint));
                  }
                }
              }
              // Ancestors with no proposals get no tag; the loop has no break, so each qualifying
              // ancestor gets its own tag.
              if (proposedConstraints.Count > 0)
              {
                staloc_start = ((TypeNode)e.Marker).Ancestors.Items.get_Entry(i).GetStartPoint();
                staloc_end = ((TypeNode)e.Marker).Ancestors.Items.get_Entry(i).GetEndPoint(true);
                ((TextMarkerClient)sender).TextLines.CreateLineMarker(23, staloc_start.line, staloc_start.column, staloc_end.line, staloc_end.column - 1, (IVsTextMarkerClient)(TextMarkerClient)sender, plm);

                SmartTag hl = new SmartTag((TextMarkerClient)sender, plm[0]);
                ((TextMarkerClient)sender).TextLines.GetPositionOfLineIndex(staloc_start.line, staloc_start.column, out iStart);
                ((TextMarkerClient)sender).TextLines.GetPositionOfLineIndex(staloc_end.line, staloc_end.column, out iEnd);
                // ContextStart is a buffer position but ContextEnd holds a length: positions 120
                // and 135 give 120 and 15.
                hl.ContextStart = iStart;
                hl.ContextEnd = iEnd - iStart;

                AddParentConstraintAction chl = new AddParentConstraintAction()
                {
                  Document = e.Marker,
                  Parent = (TypeRefNode)((TypeNode)e.Marker).Ancestors.Items.get_Entry(i),
                  Constraints = proposedConstraints,
                  Buffer = ((TextMarkerClient)sender).Buffer
                };
                hl.AddCommand(chl);
                ((TextMarkerClient)sender).Markers.Add(hl);
              }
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
    public AddParentConstraintAction()
    {
      CommandText = BranoMex.Prirara.VisualStudio.Properties.Resources.strAdd_parent_constraint;
    }
    /// <summary>
    /// Each call adds another handler, so registering twice on one owner marks twice per hover.
    /// </summary>
    public static void Register(TextMarkerClientEventArgs e)
    {
      e.Owner.HoverMarker += new NotifyEventHandler(MarkParentConstraints);
    }
    public override void Execute(SmartTag Token)
    {
      mBuffer.AddConstraint(mDocument, mConstraints);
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
    public StringCollection Constraints
    {
      get
      {
        return mConstraints;
      }
      set
      {
        mConstraints = value;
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
