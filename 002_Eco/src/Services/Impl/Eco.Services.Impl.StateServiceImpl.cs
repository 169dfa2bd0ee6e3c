/*
 * Answers state questions about objects and their properties by mapping an object to its cache
 * locator through the object representation provider and then reading existence and persistence
 * states from the cache. Both collaborators are set as properties and are checked when the part
 * activates.
 */
#region Using directives



using System;
using System.Diagnostics.CodeAnalysis;
using Eco.Framework;

using Eco.Cache;


using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.UmlRt;



#endregion

namespace Eco.Services.Impl
{
	public sealed class StateServiceImpl : EcoSpacePart, IStateService
	{
		IObjectRepresentationProvider m_ObjectRepresentationProvider;
		public IObjectRepresentationProvider ObjectRepresentationProvider
		{
			set { m_ObjectRepresentationProvider = value; }
			get { return m_ObjectRepresentationProvider; }
		}

		ICache m_Cache;
		public ICache Cache
		{
			set { m_Cache = value; }
			get { return m_Cache; }
		}

		/// <summary>
		/// True only when the object has a locator and the cache reports it Existing with
		/// persistence state Modified; a missing locator gives false without querying the cache.
		/// </summary>
		public bool IsNew(IEcoObject obj)
		{
			if (obj == null) throw new ArgumentNullException("obj");
			EnsureActive();
			Locator locator = ObjectRepresentationProvider.LocatorForIObject(obj.AsIObject().ObjectInstance);
			return
				(locator!=null)
				&& Cache.GetExistenceState(locator) == ExistenceState.Existing
				&& Cache.GetPersistenceState(locator) == PersistenceState.Modified;
		}

		public bool IsDirty(IEcoObject obj)
		{
			if (obj == null) throw new ArgumentNullException("obj");
			EnsureActive();
			Locator locator = ObjectRepresentationProvider.LocatorForIObject(obj.AsIObject().ObjectInstance);
			return Cache.IsDirty(locator);
		}


		#region IStateService Members

		/// <summary>
		/// Only properties owned by an object instance are checked, and any other owner reports
		/// false. A property counts as dirty when its member persistence state in the cache is
		/// Modified.
		/// </summary>
		bool IStateService.IsDirty(IProperty prop)
		{
			if (prop == null) throw new ArgumentNullException("prop");
			if (prop.Owner.ContentType == Eco.ObjectRepresentation.ContentType.Object)
			{
				Locator locator = this.ObjectRepresentationProvider.LocatorForIObject(prop.Owner as IObjectInstance);
				return this.Cache.GetMemberPersistenceState(locator, prop.StructuralFeature) == PersistenceState.Modified;
			}
			else
				return false;
		}

		/// <summary>
		/// Same lookup as IsDirty, but it also returns false for a property with no owner, and it
		/// tests for Invalid instead of Modified.
		/// </summary>
		bool IStateService.IsInvalid(IProperty prop)
		{
			if (prop == null) throw new ArgumentNullException("prop");
			if (prop.Owner != null && prop.Owner.ContentType == Eco.ObjectRepresentation.ContentType.Object)
			{
				Locator locator = this.ObjectRepresentationProvider.LocatorForIObject(prop.Owner as IObjectInstance);
				return this.Cache.GetMemberPersistenceState(locator, prop.StructuralFeature) == PersistenceState.Invalid;
			}
			else
				return false;
		}

		#endregion


		#region EcoSpacePart Members

		/// <summary>
		/// Checks each collaborator with EnsurePropertySet before the part is used.
		/// </summary>
		protected override void DoActivate()
		{
			EnsurePropertySet(Cache, "Cache");
			EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
		}

		#endregion
	}
}
