/*
 * Extension that replaces a method's body with the statement built by calling the delegate with
 * the services and that same method.
 */
namespace BranoMex.Prirara.Cirrus
{
    public static class AspectsHelper
    {
        public static void SetBody(this IMethodDefinition aMethod, IServices aServices, StatementDelegate Code)
        {
            aMethod.ReplaceMethodBody(Code(aServices, aMethod));
        }
    }
}
