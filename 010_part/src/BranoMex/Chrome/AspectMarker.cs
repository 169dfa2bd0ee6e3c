/*
 * Marks a declaration as an aspect that holds an assignable attribute applier and reports that
 * applier's flags as its usage.
 */
namespace BranoMex.Chrome {
  using System;
  using AspectBinding;

  public class AspectMarker : CoreModel.AspectDeclaration {
    private AttributeApplier _aspect;

    public override AttributeApplier Aspect {
      get { return _aspect; }
      set { _aspect = value; }
    }

    public override AttributeFlags AspectUsage {
      get {
        if (_aspect != null)
          return _aspect.Flags;

        // Until an applier is assigned, usage reads as None.
        return AttributeFlags.None;
      }
    }

    public override bool IsAspect() {
      return true;
    }
  }
}
