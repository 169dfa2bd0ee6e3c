// Part of the Visual Studio host stand-in (stubs/VsHost). The automation interfaces (EnvDTE,
// VSLangProj) are large; a stand-in object implements the members the wizards call as plain public
// methods of the same name (properties through their get_/set_ methods), and StandIn wraps it in a
// proxy of the interface. A member the object does not have throws NotSupportedException.
using System;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;

namespace VsHost
{
    public static class StandIn
    {
        static readonly ProxyGenerator generator = new ProxyGenerator();

        public static T Of<T>(object model, params Type[] moreInterfaces) where T : class
        {
            return (T)generator.CreateInterfaceProxyWithoutTarget(typeof(T), moreInterfaces, new ModelInterceptor(model));
        }

        /// <summary>The stand-in object behind a proxy made by Of, or null.</summary>
        public static object ModelOf(object proxy)
        {
            IProxyTargetAccessor accessor = proxy as IProxyTargetAccessor;
            if (accessor == null)
                return null;
            foreach (IInterceptor i in accessor.GetInterceptors())
                if (i is ModelInterceptor)
                    return ((ModelInterceptor)i).Model;
            return null;
        }

        class ModelInterceptor : IInterceptor
        {
            public readonly object Model;

            public ModelInterceptor(object model)
            {
                Model = model;
            }

            public void Intercept(IInvocation invocation)
            {
                MethodInfo called = invocation.Method;
                int count = invocation.Arguments.Length;
                MethodInfo target = Model.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == called.Name && m.GetParameters().Length == count);
                if (target == null)
                    throw new NotSupportedException(string.Format("VS host stand-in: {0}.{1} is not supported",
                        called.DeclaringType.Name, called.Name));
                try
                {
                    invocation.ReturnValue = target.Invoke(Model, invocation.Arguments);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
        }
    }
}
