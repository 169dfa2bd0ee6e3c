/*
 * Returns the given resource key unchanged, so callers receive the key itself as the text.
 */
using System.Resources;

namespace TwineCompile.Ref.Common.Metadata
{
    public class GlobalResources
    {
        public static string GetString(string name)
        {
            return name;
        }
    }
}
