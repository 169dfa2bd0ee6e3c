/*
 * Bundles what element implementations draw on: the current auto-subscriber, the variable and
 * object factory services, the type system and a service provider.
 */
using System.Xml.Schema;
using Eco.Cache;
using Eco.Subscription;
using Eco.Services;

namespace Eco.ObjectRepresentation.Impl
{
    public interface IElementImplContext
    {

        ISubscriber CurrentAutoSubscriber { get; }

        IVariableFactoryService VariableFactoryService { get; }


        Eco.UmlRt.IEcoTypeSystem TypeSystem { get; }

        IObjectFactoryService ObjectFactoryService { get; }

        IEcoServiceProvider ServiceProvider { get; }
    }

}
