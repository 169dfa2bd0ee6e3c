/*
 * The read-only name, owning type, static flag and visibility common to members.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IMember
    {
        string Name { get; }
        IType Owner { get; }

        bool Static { get; }
        Visibility Visibility { get; }
    }
}
