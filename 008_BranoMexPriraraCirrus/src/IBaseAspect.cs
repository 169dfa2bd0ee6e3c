namespace BranoMex.Prirara.Cirrus
{
    /// <summary>
    /// Marker every aspect attribute implements; the runner creates only attributes that carry it,
    /// and every decorator interface derives from it.
    /// </summary>
    public interface IBaseAspect
    {
    }
}
