/*
 * Callback type for the cache's CanRelease event, passing each handler a locator and a
 * CanReleaseResult.
 */
namespace Eco.Cache
{
    public delegate void CanReleaseDelegate( Locator locator, CanReleaseResult result );
}
