using System;

namespace Eco.ObjectRepresentation
{
    /// <summary>
    /// Event arguments naming the element that changed, was added or was removed; publishers send it
    /// to their subscribers.
    /// </summary>
    public class ElementChangedEventArgs : EventArgs
    {
        private readonly IElement m_Element;

        public ElementChangedEventArgs(IElement element)
        {
            m_Element = element;
        }

        public IElement Element
        {
            get { return m_Element; }
        }
    }
}
