using System.Collections.Generic;

namespace Eco.UmlRt.Impl
{
    /// <summary>
    /// Compares model elements by identity in the model (IsSame / GetIsSameHashCode), so they can be
    /// dictionary keys.
    /// </summary>
    public sealed class ModelElementSameHash : IEqualityComparer<IClassifier>
    {
        public static readonly IEqualityComparer<IClassifier> ClasssifierEqualityComparer = new ModelElementSameHash();

        public bool Equals(IClassifier x, IClassifier y)
        {
            if (x == null || y == null)
                return x == null && y == null;
            return x.IsSame(y);
        }

        public int GetHashCode(IClassifier obj)
        {
            return obj == null ? 0 : obj.GetIsSameHashCode();
        }
    }
}
