using System.Collections.Generic;

namespace Eco.Framework
{
    /// <summary>
    /// The parts an object space activates together: Activate starts the inactive ones in the order
    /// they were added, Deactivate stops the active ones in the reverse order. A part added twice
    /// is started once.
    /// </summary>
    public sealed class EcoSpacePartList : List<EcoSpacePart>
    {
        public void Activate()
        {
            foreach (EcoSpacePart part in this)
                if (part.State == EcoSpacePartState.Inactive)
                    part.Activate();
        }

        public void Deactivate()
        {
            for (int i = Count - 1; i >= 0; i--)
                if (this[i].State == EcoSpacePartState.Active)
                    this[i].Deactivate();
        }
    }
}
