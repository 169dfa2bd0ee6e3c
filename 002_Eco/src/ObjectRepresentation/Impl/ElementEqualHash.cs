using System.Collections.Generic;

namespace Eco.ObjectRepresentation.Impl
{
    /// <summary>
    /// Compares elements by value (IsEqual / GetIsEqualHashCode), e.g. for counting equal elements
    /// in a bag.
    /// </summary>
    internal sealed class ElementEqualHash : IEqualityComparer<IElement>
    {
        public static readonly IEqualityComparer<IElement> EqualityComparer = new ElementEqualHash();

        public bool Equals(IElement x, IElement y)
        {
            if (x == null || y == null)
                return x == null && y == null;
            return x.IsEqual(y);
        }

        public int GetHashCode(IElement obj)
        {
            return obj == null ? 0 : obj.GetIsEqualHashCode();
        }
    }
}
