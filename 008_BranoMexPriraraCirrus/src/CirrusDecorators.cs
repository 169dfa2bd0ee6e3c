/*
 * Declares aspect hooks, each an IBaseAspect, that receive an IServices instance together with the
 * type, field or event being processed; the event implementation hook also gets the add, remove
 * and raise method definitions, and IAspectFilter decides per element whether processing applies.
 */
namespace BranoMex.Prirara.Cirrus;

using BranoMex.Prirara.Cirrus.Values;

public interface IAspectFilter : IBaseAspect
{
	bool ShouldProcessMember(IElementDefinition aMember);
}

public interface IAutoGenMethodImplementationDecorator : IBaseAspect
{
	void AutoGenHandleInterface(IServices Services, ITypeDefinition aType);
	void AutoGenHandleImplementation(IServices Services, ITypeDefinition aType);
}

public interface IEventInterfaceDecorator : IBaseAspect
{
	void HandleInterface(IServices Services, IEventDefinition anEvent);
}

public interface IEventImplementationDecorator : IBaseAspect
{
	void HandleImplementation(IServices Services, IEventDefinition anEvent, IMethodDefinition aAdd, IMethodDefinition aRemove, IMethodDefinition aRaise);
}

public interface IFieldInterfaceDecorator : IBaseAspect
{
	void HandleInterface(IServices Services, IFieldDefinition aField);
}
