/*
 * Event data carrying one Locator, fixed at construction and exposed read-only; the constructor
 * stores the argument as given without checking it.
 */
using System;

namespace Eco.Cache {

    /// <summary>
    /// This is an event you can register in an <see cref="EcoCacheManager"/>.
    /// </summary>
    public sealed class LocatorEventArgs : EventArgs {

        /// <summary>
        /// Readonly, so every handler given this instance sees the same locator.
        /// </summary>
        private readonly Locator m_Locator;

        /// <summary>
        /// The locator associated with the event. Is never <c>null</c>.
        /// </summary>
        public Locator Locator {
            get { return m_Locator; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="locator">Assigns the <see cref="Locator"/> property.</param>
        public LocatorEventArgs(Locator locator) {
            m_Locator = locator;
        }
    }
}
