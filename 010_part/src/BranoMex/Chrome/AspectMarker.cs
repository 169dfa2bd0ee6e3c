namespace BranoMex.Chrome {
  using System;
  using AspectBinding;

  public class AspectMarker : AspectBase {
    private AttributeApplier _aspect;

    public override AttributeApplier Aspect {
      get { return _aspect; }
      set { _aspect = value; }
    }

    public override AspectUsageKind AspectUsage {
      get {
        // Without an applied aspect, usage reports None instead of failing.
        if (_aspect != null)
          return _aspect.Flags;

        return AspectUsageKind.None;
      }
    }

    /// <summary>
    /// Always true, whether or not an aspect is assigned.
    /// </summary>
    public override bool IsAspect() {
      return true;
    }
  }
}
