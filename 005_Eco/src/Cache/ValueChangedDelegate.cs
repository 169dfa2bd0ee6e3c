using System;
using Eco.UmlRt;

namespace Eco.Cache
{
    /// <summary>
    /// Delegate method type used to notify cache events about property changes.
    /// </summary>
    public delegate void ValueChangedDelegate( Locator locator, IStructuralFeature feature );
}
