namespace Eco.UmlRt.Impl
{
}
