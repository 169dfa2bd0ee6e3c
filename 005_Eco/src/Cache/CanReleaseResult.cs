/*
 * A mutable boolean holder that starts as true; event handlers can set Result, and the caller
 * holding the same instance sees their choice.
 */
namespace Eco.Cache
{
    /// <summary>
    /// Container class that may be used in events. This class exists only because the Compact Framework does not
    /// allow for <c>ref</c> parameters.
    /// </summary>
    public class CanReleaseResult
    {
        private bool result = true;

        /// <summary>
        /// The result.
        /// </summary>
        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
