using System;
using System.Collections.Generic;

namespace Eco.Cache {

    /// <summary>
    /// Event arguments carrying the locators of the objects an operation touched, e.g. those a save
    /// updated.
    /// </summary>
    public sealed class LocatorCollectionEventArgs : EventArgs {

        private readonly ICollection<Locator> m_Locators;

        public ICollection<Locator> Locators {
            get { return m_Locators; }
        }

        public LocatorCollectionEventArgs(ICollection<Locator> locators) {
            if (locators == null)
                throw new ArgumentNullException("locators");
            m_Locators = locators;
        }
    }
}
