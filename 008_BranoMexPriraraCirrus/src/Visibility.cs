/*
 * Access levels for members and types, including the two combinations of assembly and protected.
 */
namespace BranoMex.Prirara.Cirrus
{
    public enum Visibility { Private, Public, Protected, Assembly, AssemblyOrProtected, AssemblyAndProtected }
}
