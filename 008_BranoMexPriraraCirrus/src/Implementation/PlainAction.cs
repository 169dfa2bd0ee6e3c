/*
 * A callback with no parameters and no result, visible only inside this assembly.
 */
namespace BranoMex.Prirara.Cirrus.Implementation
{
    internal delegate void PlainAction();
}
