using Eco.Framework;
using Eco.Services;
using Eco.UmlRt;
using Eco.ObjectRepresentation;

namespace Eco.Handles
{
  /// <summary>
  /// A generic DX (Run time) Bold space used in simplified architectures not using legacy.
  /// </summary>
  public class PrototypeEcoSpace : DefaultEcoSpace, ITypeSystemService
  {
    /// <summary>
    /// Kept in its own field because ITypeSystemService.TypeSystem returns it directly from this
    /// class.
    /// </summary>
    private IEcoTypeSystem m_TypeSystem;

    IEcoTypeSystem ITypeSystemService.TypeSystem { get { return m_TypeSystem;} }
           
    /// <summary>
    /// The space serves as its own static service provider, so type-system lookups resolve against
    /// this instance.
    /// </summary>
    IEcoServiceProvider ITypeSystemService.StaticEcoServices { get {return this; } }

    /// <summary>
    /// Crates a new Bold Context bound to a given TypeSystem instatce.
    /// </summary>
    /// <param name="typeSystem">An TypeSystem instance.</param>
    public PrototypeEcoSpace(IEcoTypeSystem typeSystem) : base (typeSystem)
    {
      this.m_TypeSystem = typeSystem;
    }

    /// <summary>
    /// Implementation of the protected method returning itself as an TypeSystemService.
    /// </summary>
    /// <returns>An ITypeSystemService instance, in this case itself.</returns>
    protected override ITypeSystemService GetTypeSystemProvider()
    {
      // Returning this makes the space its own type-system provider, which is why the class
      // implements ITypeSystemService.
      return this;
    }
  }
}
