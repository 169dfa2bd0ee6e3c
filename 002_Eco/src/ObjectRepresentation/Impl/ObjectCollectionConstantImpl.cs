/*
 * A read-only object collection handle: callers cannot add to it or create new members through it.
 * It can still shrink when members are deleted, through the inherited auto-removal, so whether it
 * counts as Mutable follows RemoveDeletedObjects.
 */
using Eco.UmlRt;

namespace Eco.ObjectRepresentation.Impl
{
	/// <summary>
	/// Handle for a read-only collection unordered without duplicates.
	/// </summary>
	/// <preliminary/>
	internal sealed class ObjectCollectionConstantImpl : ObjectCollectionAutoremoveImpl
	{
		public ObjectCollectionConstantImpl(
      IElementImplContext elementImplContext,
			ICollectionType umlCollectionType,
			object initialValue)
      : base(elementImplContext, umlCollectionType, initialValue)
		{
		}

		public ObjectCollectionConstantImpl(
      IElementImplContext elementImplContext,
      ObjectCollectionImpl value)
      : base(elementImplContext, value)
		{
		}

    #region Properties
    public override bool ReadOnly
  	{
  		get
  		{
  			return true;
  		}
  	}

    public override bool SupportsAddNew
    {
      get
      {
        return false;
      }
    }

    public override bool Mutable
    {
      get
      {
        // Content changes only through auto-removal of deleted objects, so this is true only while
        // that is enabled.
        return RemoveDeletedObjects;
      }
    }
    #endregion
  }
}
