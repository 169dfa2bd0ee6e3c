/*
 * Holds company, product and version strings as compile-time constants.
 */
namespace Eco.Ide.VS2005
{
    public static class Constants
    {
        public const string CompanyName = "RalleVex";
        public const string ProductName = "ECO";
        public const string ProductVersion = "5.0";
    }
}
