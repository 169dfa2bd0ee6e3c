/*
 * Adds lazy ordering to multi-valued ends. An ordered end is only marked as possibly out of order.
 * The subclass's IsInOrder and Resort then check and sort the list the next time EnsureOrder runs.
 */
using Eco.DataRepresentation;

namespace Eco.Framework.Impl {
  public abstract class MainMultiAssociationEndCachePolicy : MultiAssociationEndCachePolicy {

    #region Constructors

    public MainMultiAssociationEndCachePolicy(ClassCachePolicy owner, Eco.UmlRt.IAssociationEnd associationEnd, int memberContentIndex, int flagIndex) : base(owner, associationEnd, memberContentIndex, flagIndex) {
    }
    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// The flag is cleared even when no resort was needed, so the check runs once per marking.
    /// </summary>
    public override void EnsureOrder(CacheLocator owningObject) {
      if (GetMayBeOutOfOrder(GetObjectContents(owningObject))) {
        if (!IsInOrder(owningObject))
          Resort(owningObject);
        SetMayBeOutOfOrder(GetObjectContents(owningObject), false);
      }
    }

    public void MarkPossiblyOutOfOrder(CacheLocator owningObject) {
      // Only ordered ends are marked, and ValueChanged fires only on the first marking.
      if (AssociationEnd.Ordering == Eco.UmlRt.OrderingKind.Ordered && !GetMayBeOutOfOrder(GetObjectContents(owningObject))) {
        SetMayBeOutOfOrder(GetObjectContents(owningObject), true);
        ValueChanged(owningObject);
      }
    }
    #endregion Public Methods

    #region Protected Methods

    protected abstract bool IsInOrder(CacheLocator owningObject);

    protected abstract void Resort(CacheLocator owningObject);
    #endregion Protected Methods
  }
}
