/*
 * A read-write object collection handle that can also create new members. It inherits removal of
 * deleted objects from its base, and it always reports itself as Mutable. AddNew is offered only
 * when an object factory is available and the element class is concrete.
 */
using Eco.ObjectRepresentation;
using Eco.UmlRt;

namespace Eco.ObjectRepresentation.Impl
{
	/// <summary>
	/// Handle for a sequentially ordered read-write collection.
	/// </summary>
	/// <preliminary/>
  internal sealed class ObjectCollectionVariableImpl : ObjectCollectionAutoremoveImpl
	{
		public ObjectCollectionVariableImpl(
      IElementImplContext elementImplContext,
			ICollectionType umlCollectionType,
			object initialValue)
      : base(elementImplContext, umlCollectionType, initialValue)
		{
		}

    public ObjectCollectionVariableImpl(
      IElementImplContext elementImplContext,
      ICollectionType umlCollectionType)
      : base(elementImplContext, umlCollectionType, null)
    {
    }

    public ObjectCollectionVariableImpl(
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
				return false;
			}
		}

		public override bool SupportsAddNew
		{
			get
			{
        // Example: for an abstract element class this is false, so AddNew throws
        // NotSupportedException.
        return this.ObjectFactoryService != null && !this.UmlClass.IsAbstract;
      }
		}

    public override bool Mutable
    {
      get 
      {
        // Members can be added or removed at any time, so the content is always subject to change.
        return true;
      }
    }
    #endregion
  }
}
