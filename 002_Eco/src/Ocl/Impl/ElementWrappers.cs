using System;
using System.Collections.Generic;
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;
using Eco.Services;
using Eco.Subscription;
using Eco.UmlRt;

namespace Eco.Ocl.Impl
{
    /// <summary>
    /// An element that stands for another one (Target) and passes every call on to it.
    /// </summary>
    public abstract class ElementWrapper : IElement
    {
        protected abstract IElement Target { get; }

        public IElement Element { get { return this; } }
        public IElement CloneValue(bool readOnly) { return Target.CloneValue(readOnly); }
        public bool IsEqual(IElement element) { return Target.IsEqual(element); }
        public int GetIsEqualHashCode() { return Target.GetIsEqualHashCode(); }
        public void Assign(IElement element) { Target.Assign(element); }
        public void SubscribeToValue(ISubscriber subscriber) { Target.SubscribeToValue(subscriber); }

        public event EventHandler ValueChanged
        {
            add { Target.ValueChanged += value; }
            remove { Target.ValueChanged -= value; }
        }

        public ContentType ContentType { get { return Target.ContentType; } }
        public IElementCollection GetAsCollection() { return Target.GetAsCollection(); }
        public bool Mutable { get { return Target.Mutable; } }
        public bool ReadOnly { get { return Target.ReadOnly; } }
        public bool IsProperty { get { return Target.IsProperty; } }
        public IClassifier UmlType { get { return Target.UmlType; } }

        public object AsObject
        {
            get { return Target.AsObject; }
            set { Target.AsObject = value; }
        }

        public T GetValue<T>() { return Target.GetValue<T>(); }
        public void SetValue<T>(T value) { Target.SetValue<T>(value); }
        public IList<T> GetAsIList<T>() { return Target.GetAsIList<T>(); }
        public IEcoServiceProvider ServiceProvider { get { return Target.ServiceProvider; } }
    }

    /// <summary>A sort key of an ordering operation with the direction it sorts in.</summary>
    public sealed class SortElement : ElementWrapper
    {
        private readonly IElement m_Key;
        private readonly OclSortDirection m_Direction;

        public SortElement(IElement key, OclSortDirection direction)
        {
            m_Key = key;
            m_Direction = direction;
        }

        protected override IElement Target { get { return m_Key; } }

        public OclSortDirection Direction { get { return m_Direction; } }
    }

    /// <summary>
    /// The value of an OCL expression on a root element, evaluated again each time it is read, so
    /// it follows changes of the objects it depends on.
    /// </summary>
    public sealed class DerivedElement : ElementWrapper
    {
        private readonly IElement m_Root;
        private readonly IEcoServiceProvider m_ServiceProvider;
        private readonly IOclService m_OclService;
        private readonly string m_Expression;

        public DerivedElement(IElement root, IEcoServiceProvider serviceProvider, IOclService oclService, string expression)
        {
            m_Root = root;
            m_ServiceProvider = serviceProvider;
            m_OclService = oclService;
            m_Expression = expression;
        }

        public string Expression { get { return m_Expression; } }

        protected override IElement Target { get { return m_OclService.Evaluate(m_Root, m_Expression); } }
    }
}
