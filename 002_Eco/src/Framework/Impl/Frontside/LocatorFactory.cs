/*
 * Creates DefaultFrontsideLocator cache locators; each receives the current LocatorOwner value.
 * The second overload also binds an existing front-end object to the new locator after checking
 * that it is an instance of the class's .NET type. If that object implements ILoopBack2, it is
 * given the locator as its content.
 */
using Eco.Cache;
using Eco.ObjectImplementation;
using Eco.UmlRt;
using System;

namespace Eco.Framework.Impl.Frontside
{
    public class LocatorFactory
    {
        private object m_locatorOwner;
        public object LocatorOwner { get => m_locatorOwner; set => m_locatorOwner = value; }

        public CacheLocator CreateLocator(IClass umlClass)
        {
            return new DefaultFrontsideLocator(LocatorOwner, umlClass);
        }

        public CacheLocator CreateLocator(IClass umlClass, ILoopBack loopback)
        {
            // IsInstanceOfType accepts subclasses, so an object of a derived .NET type passes
            // while an unrelated type throws ArgumentException.
            if (!umlClass.ObjectType.IsInstanceOfType(loopback))
                throw new ArgumentException(
                    string.Format("Object of type {0} does not inherit from type {1}", loopback.GetType().Name, umlClass.ObjectType.FullName));
            DefaultFrontsideLocator locator = new DefaultFrontsideLocator(LocatorOwner, umlClass);
            locator.set_LoopBack(loopback);
            // Objects that only implement ILoopBack are bound one way, through set_LoopBack alone.
            ILoopBack2 loopback2 = loopback as ILoopBack2;
            if (loopback2 != null)
                loopback2.SetContent(locator);
            return locator;
        }

        public LocatorFactory()
        {
        }
    }
}
