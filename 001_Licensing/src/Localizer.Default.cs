/// <summary>
/// The localizer of this library's own texts.
/// </summary>
sealed partial class Localizer
{
    public static Localizer GetDefault()
    {
        return GetLocalizer(typeof(Localizer).Assembly);
    }
}
