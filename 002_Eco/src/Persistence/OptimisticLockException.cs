using System;
using Eco.Exceptions;

namespace Eco.Persistence
{
    /// <summary>
    /// Thrown when a save fails because another transaction changed the objects since they were
    /// fetched (the optimistic locking check found conflicts).
    /// </summary>
    [Serializable]
    public class OptimisticLockException : EcoException
    {
        public OptimisticLockException(string message) : base(message)
        {
        }
    }
}
