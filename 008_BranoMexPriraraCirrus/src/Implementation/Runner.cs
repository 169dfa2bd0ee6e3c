/*
 * Runs aspect callbacks on one dedicated worker thread, one at a time, with a timeout. Each
 * Process method first asks the aspect's optional filter, then picks the matching decorator casts
 * and sends a delegate to RunAction. RunAction puts the delegate in a single shared slot under
 * lock(this), wakes the worker, and blocks the caller until the work is done or Timeout passes. An
 * exception thrown inside the callback is caught on the worker and rethrown on the calling thread.
 * Services and Timeout must be set before any Process call, and Dispose stops the worker.
 */
namespace BranoMex.Prirara.Cirrus.Implementation
{
    using System;
    using System.Reflection;
    using System.Threading;
    using BranoMex.Prirara.Cirrus;

    /// <summary>
    /// The worker thread is started in the constructor and only stops through Dispose. Because a
    /// new Thread is a foreground thread by default, the process keeps running until Dispose is
    /// called.
    /// </summary>
    public class Runner : MarshalByRefObject,IDisposable
    {
        #region Internals
        private IServices fServices;
        private TimeSpan fTimeout;

        /// <summary>
        /// Single hand-off slot from the caller to the worker. It is read and written only under
        /// lock(this), and the worker clears it once taken, so each item runs once.
        /// </summary>
        private PlainAction fItem;
        /// <summary>
        /// Created on the first RunAction call and reused for every later item. The worker sets it
        /// when an item finishes, whether or not the item threw.
        /// </summary>
        private AutoResetEvent fItemDone;
        private Thread fThread;
        /// <summary>
        /// Wakes the worker for each new item. Setting it to null is the shutdown signal that
        /// ThreadMain checks.
        /// </summary>
        private AutoResetEvent fWakeup;

        #endregion

        #region Construction
        public Runner()
            : base()
        {
            fWakeup = new AutoResetEvent(false);
            fThread = new Thread(ThreadMain);
            fThread.Start();
        }

        #endregion

        #region Public

        public void OverrideResources(ResourceManager aRes)
        {
            // This replaces the process-wide ResourceManager.Instance, so it changes messages for
            // every user of ResourceManager in this application domain, not only this Runner.
            ResourceManager.Instance = aRes;
        }


        public AttributeReference CreateAttribute(string aTypeName, params object[] Args)
        {
            // The two true flags make the lookup throw when the type is not found and ignore case
            // in the name. Activator then picks the constructor whose parameters fit Args.
            Type t = Type.GetType(aTypeName, true, true);
            object o = Activator.CreateInstance(t, Args);

            // Any other type is rejected before it is wrapped, so every AttributeReference holds
            // an IBaseAspect.
            if (o is IBaseAspect == false)
                throw new CirrusException(ResourceManager.eAttributeDoesNotImplementBaseInterface);

            return new AttributeReference((IBaseAspect)o);
        }

        public void Dispose()
        {
            // Order matters. fWakeup is nulled first and only then signalled, so the worker wakes,
            // sees null and leaves its loop. A second Dispose finds both fields null and does
            // nothing.
            AutoResetEvent e = fWakeup;
            fWakeup = null;
            if (e != null) e.Set();

            if (fThread != null)
            {
                // Join blocks until the worker's loop has ended.
                fThread.Join();
                fThread = null;
            }
        }

        public void ProcessImplementation(AttributeReference anAttribute, IEventDefinition anEvent)
        {
            // A filter that declines the member skips all work, including the one-time auto-gen
            // hook, which stays unconsumed for a later member.
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(anEvent))
                    return;

            IEventImplementationDecorator lEvent = anAttribute.Attribute as IEventImplementationDecorator;
            // This takes the implementation-pass copy of the auto-gen decorator. Only the first
            // Process call of this pass that gets past the filter receives it.
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenImpl();

            // On the worker, the auto-gen hook runs on the owning type before the event handler,
            // which gets the add, remove and raise accessors.
            RunAction(delegate()
            {
                if (lAutoType != null)
                    lAutoType.AutoGenHandleImplementation(this.Services, anEvent.Owner);
                if (lEvent != null)
                    lEvent.HandleImplementation(this.Services, anEvent, anEvent.AddMethod, anEvent.RemoveMethod, anEvent.RaiseMethod);
            }
            );
        }

        public void ProcessImplementation(AttributeReference anAttribute, IMethodDefinition aMethod)
        {
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(aMethod))
                    return;

            IMethodImplementationDecorator lMethod = anAttribute.Attribute as IMethodImplementationDecorator;
            // Same one-time auto-gen handling as for events. The hook receives the method's owner
            // type.
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenImpl();

            RunAction(delegate()
            {
                if (lAutoType != null)
                    lAutoType.AutoGenHandleImplementation(this.Services, aMethod.Owner);
                // The method handler runs after the auto-gen hook, in the same worker item and
                // under the same timeout.
                if (lMethod != null)
                    lMethod.HandleImplementation(this.Services, aMethod);
            }
            );
        }

        public void ProcessImplementation(AttributeReference anAttribute, IPropertyDefinition aProperty)
        {
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(aProperty))
                    return;

            IPropertyImplementationDecorator lProperty = anAttribute.Attribute as IPropertyImplementationDecorator;
            // The property handler later receives the read and write accessor methods alongside
            // the property.
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenImpl();

            RunAction(delegate()
            {
                if (lAutoType != null)
                    lAutoType.AutoGenHandleImplementation(this.Services, aProperty.Owner);
                if (lProperty != null)
                    lProperty.HandleImplementation(this.Services, aProperty, aProperty.ReadMethod, aProperty.WriteMethod);
            }
            );
        }

        public void ProcessImplementation(AttributeReference anAttribute, ITypeDefinition aType)
        {
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(aType))
                    return;

            ITypeImplementationDecorator lType = anAttribute.Attribute as ITypeImplementationDecorator;
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenImpl();

            RunAction(delegate()
            {
                if (lAutoType != null)
                    lAutoType.AutoGenHandleImplementation(this.Services, aType);
                if (lType != null)
                    lType.HandleImplementation(this.Services, aType);
            }
            );
        }

        public void ProcessInterface(AttributeReference anAttribute, IEventDefinition anEvent)
        {
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(anEvent))
                    return;

            IEventInterfaceDecorator lEvent = anAttribute.Attribute as IEventInterfaceDecorator;
            // Interface passes use the separate interface-pass slot, so the implementation pass
            // still gets its own copy later.
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenIntf();

            RunAction(delegate()
            {
                // HandleInterface receives only the event, not its accessors as in the
                // implementation pass.
                if (lAutoType != null)
                    lAutoType.AutoGenHandleInterface(this.Services, anEvent.Owner);
                if (lEvent != null)
                    lEvent.HandleInterface(this.Services, anEvent);
            }
            );
        }

        public void ProcessInterface(AttributeReference anAttribute, IFieldDefinition aField)
        {
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(aField))
                    return;

            // Fields have an interface overload only; no ProcessImplementation here takes a field.
            IFieldInterfaceDecorator lField = anAttribute.Attribute as IFieldInterfaceDecorator;
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenIntf();

            RunAction(delegate()
            {
                if (lAutoType != null)
                    lAutoType.AutoGenHandleInterface(this.Services, aField.Owner);
                if (lField != null)
                    lField.HandleInterface(this.Services, aField);
            }
            );
        }

        public void ProcessInterface(AttributeReference anAttribute, IMethodDefinition aMethod)
        {
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(aMethod))
                    return;

            IMethodInterfaceDecorator lMeth = anAttribute.Attribute as IMethodInterfaceDecorator;
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenIntf();

            RunAction(delegate()
            {
                if (lAutoType != null)
                    lAutoType.AutoGenHandleInterface(this.Services, aMethod.Owner);
                if (lMeth != null)
                    lMeth.HandleInterface(this.Services, aMethod);
            }
            );
        }

        public void ProcessInterface(AttributeReference anAttribute, IPropertyDefinition aProperty)
        {
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(aProperty))
                    return;

            IPropertyInterfaceDecorator lProp = anAttribute.Attribute as IPropertyInterfaceDecorator;
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenIntf();

            RunAction(delegate()
            {
                if (lAutoType != null)
                    lAutoType.AutoGenHandleInterface(this.Services, aProperty.Owner);
                if (lProp != null)
                    lProp.HandleInterface(this.Services, aProperty);
            }
            );
        }

        public void ProcessInterface(AttributeReference anAttribute, ITypeDefinition aType)
        {
            if (anAttribute.Filter != null)
                if (!anAttribute.Filter.ShouldProcessMember(aType))
                    return;

            ITypeInterfaceDecorator lType = anAttribute.Attribute as ITypeInterfaceDecorator;
            IAutoGenMethodImplementationDecorator lAutoType = anAttribute.GetAutoGenIntf();


            // Only this overload checks whether there is anything to run. The others always make a
            // worker round trip, even when both decorators are null.
            if (lType != null || lAutoType != null)
                RunAction(delegate()
                {
                    if (lAutoType != null)
                        lAutoType.AutoGenHandleInterface(this.Services, aType);
                    if (lType != null)
                        lType.HandleInterface(this.Services, aType);
                }
            );
        }

        /// <summary>
        /// Sets a named argument on the aspect object. A public instance field is tried before a
        /// property, and the name match ignores case, so "timeout" reaches a member named Timeout.
        /// </summary>
        public void SetAttributeNamedParameter(AttributeReference anAttribute, String aName, Object aValue)
        {
            Type lType = anAttribute.Attribute.GetType();
            FieldInfo fld = lType.GetField(aName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetField | BindingFlags.IgnoreCase);
            if (fld != null)
            {
                fld.SetValue(anAttribute.Attribute, aValue);
                return;
            }
            PropertyInfo prp = lType.GetProperty(aName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.IgnoreCase);
            if (prp != null)
            {
                // The empty index array is what a non-indexed property setter expects.
                prp.SetValue(anAttribute.Attribute, aValue, new Object[0]);
                return;
            }
            
            // The message is formatted with the type's short name as {0} and the requested name as
            // {1}.
            throw new CirrusException(String.Format(ResourceManager.eNoPropertyByThisName, lType.Name, aName));
        }

        #endregion

        #region Internals
        /// <summary>
        /// Runs one delegate on the worker and waits for it. A caller must not call this from
        /// inside a callback, because the worker would then be waiting on itself.
        /// </summary>
        private void RunAction(PlainAction anAction)
        {
            // The worker's exception is carried back through this captured local, because an
            // exception cannot cross threads on its own.
            Exception lError = null;

            if (fItemDone == null)
                fItemDone = new AutoResetEvent(false);

            // The wrapper catches everything so that fItemDone is always set and the waiting
            // caller is released even when the callback throws.
            PlainAction setErrorAndInvoke = delegate()
            {
                try { anAction(); }
                catch (Exception e)
                {
                    lError = e;
                }
                fItemDone.Set();
            };

            // The slot is filled under the same lock the worker uses to take it, so the worker
            // never sees half of a hand-off.
            lock (this)
                fItem = setErrorAndInvoke;
            fWakeup.Set();

            // With the default zero Timeout the wait does not block, so a non-zero span must be
            // set before the first Process call.
            if (fItemDone.WaitOne(Timeout, true) == false)
            {
                // On timeout the worker thread is aborted and a timeout error replaces any error
                // from the callback.
                fThread.Abort();
                lError = new CirrusException(ResourceManager.eAspectTimeout);
            }

            if (lError != null)
                throw lError;
        }

        private void ThreadMain()
        {
            // The worker waits, takes whatever is in the slot and runs it, and repeats until
            // fWakeup becomes null.
            while (fWakeup != null)
            {
                // fWakeup is copied into a local because Dispose can null the field between the
                // check and the wait.
                AutoResetEvent e = fWakeup;
                if (e != null)
                {
                    e.WaitOne();
                    // After waking, a null field means Dispose triggered the wake, so the loop
                    // ends without looking at the slot.
                    if (fWakeup == null)
                        break;
                }

                PlainAction action = null;
                lock (this)
                {
                    action = fItem;
                    // Clearing the slot under lock means a spurious wake finds null and runs
                    // nothing twice.
                    fItem = null;
                }
                if (action != null)
                    action();
            }
        }

        #endregion

        #region Properties
        public IServices Services
        {
            // Passed to every aspect callback, so it must be set before the first Process call.
            get { return fServices; }
            set { fServices = value; }
        }

        public TimeSpan Timeout
        {
            get { return fTimeout; }
            set { fTimeout = value; }
        }
        #endregion
    }
}
