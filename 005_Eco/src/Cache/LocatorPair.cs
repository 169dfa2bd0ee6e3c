/*
 * Immutable pair of two Locators. Equals and GetHashCode are not overridden here, so two pairs
 * built from the same locators are different keys, and a lookup needs the very same pair instance.
 */
using Eco.DataRepresentation;
using Eco.Support;

namespace Eco.Cache {
  /// <summary>
  /// Used as a key for dictionaries in <see cref="EcoCacheManager"/>.
  /// </summary>
  public class LocatorPair {
    private readonly Locator m_Loc1;
    private readonly Locator m_Loc2;

    /// <summary>
    /// The first locator. Is never <c>null</c>.
    /// </summary>
    public Locator Loc1 {
      get { return m_Loc1; }
    }
    
    /// <summary>
    /// The second locator. Is never <c>null</c>.
    /// </summary>
    public Locator Loc2 {
      get { return m_Loc2; }
    }

    /// <summary>
    /// Constructor. Initializes <see cref="Loc1"/> and <see cref="Loc2"/>.
    /// </summary>
    public LocatorPair(Locator loc1, Locator loc2) {
      m_Loc1 = loc1;
      m_Loc2 = loc2;
    }
  }
}
