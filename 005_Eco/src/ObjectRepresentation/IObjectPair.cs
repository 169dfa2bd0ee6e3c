namespace Eco.ObjectRepresentation
{
    /// <summary>
    /// Two objects handed on together, e.g. as the value of an indirect single link; the cache
    /// stores them as a LocatorPair (Obj1 as Loc1, Obj2 as Loc2).
    /// </summary>
    public interface IObjectPair
    {
        IObject Obj1 { get; }

        IObject Obj2 { get; }
    }
}
