using System;
using Eco.Exceptions;

namespace Eco.ObjectRepresentation
{
    /// <summary>Thrown when an object may not be deleted, e.g. its PreDelete refused.</summary>
    [Serializable]
    public class EcoObjectDeleteException : EcoException
    {
        public EcoObjectDeleteException(string message) : base(message)
        {
        }

        public EcoObjectDeleteException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>Thrown when a state-machine trigger has no transition it can take.</summary>
    [Serializable]
    public class NoTransitionException : EcoException
    {
        public NoTransitionException(string message) : base(message)
        {
        }
    }

    /// <summary>Thrown when more than one transition of a trigger could be taken.</summary>
    [Serializable]
    public class AmbiguousTransitionException : EcoException
    {
        public AmbiguousTransitionException(string message) : base(message)
        {
        }
    }
}
