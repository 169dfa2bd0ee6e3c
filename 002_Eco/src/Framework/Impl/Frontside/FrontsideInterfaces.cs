/*
 * Declares the factory delegates and interfaces that build front-side objects and adapters, plus
 * an access interface for objects with a state machine. The two object delegates differ only in
 * their last argument. One receives a service provider to create a new object, and the other
 * receives an IContent to recreate one. The adapter factories both take a locator, paired with
 * either a multi-valued association-end policy or a derived-member policy.
 */
using System.Reflection;
using Eco.Framework;
using Eco.Framework.Impl;
using Eco.Framework.Impl.Frontside;
using Eco.ObjectImplementation;
using Eco.ObjectRepresentation;
using Eco.UmlRt.Impl;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside
{
	public delegate object CreateFrontEndObjectDelegate(IClass umlClass, ConstructorInfo constructorInfo, IEcoServiceProvider sp);
	public delegate object RecreateFrontEndObjectDelegate(IClass umlClass, ConstructorInfo constructorInfo, IContent content);

	public interface IFrontsideAdapterFactory
	{
		object Make(DefaultFrontsideLocator locator, MultAssociationEndFrontsidePolicy policy);
	}

	public interface IFrontsideDerivedAdapterFactory
	{
		object Make(DefaultFrontsideLocator locator, DerivedMemberFrontsidePolicy policy);
	}
}

namespace Eco.FrameworkImpl.Frontside
{
	/// <summary>
	/// Combines the object interfaces with owner lookup, direct state assignment and access to the
	/// undo service.
	/// </summary>
	public interface IStateMachineAccess : Eco.ObjectRepresentation.IObject, Eco.ObjectRepresentation.IObjectContainer, Eco.ObjectRepresentation.IFeatured, Eco.ObjectRepresentation.IElement, Eco.ObjectRepresentation.IElementProvider, Eco.ObjectRepresentation.IEcoObject
	{
		Eco.ObjectRepresentation.IObjectInstance GetOwner();
		void SetState(Eco.UmlRt.IState state);
		Eco.Services.IUndoService UndoService { get; }
	}
}
