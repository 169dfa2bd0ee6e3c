/*
 * Holds string identifiers for IDE help topics, each built by prefixing a numeric topic code with
 * HelpALinkPrefix; the private constructor keeps the class from being instantiated.
 */
namespace Eco.Support {
   public sealed class HelpHelpers {
      private HelpHelpers() { }

      /// <summary>
      /// Static fields are initialized in textual order, so this field must stay above the fields
      /// that read it.
      /// </summary>
      static private string HelpALinkPrefix = "";

      /* ECOPackage = ECO IDE & Package Dependency Helps */
      public static string hcOCLEditor = HelpALinkPrefix + "13331";
      public static string hcEcoSpaceDesignerForm = HelpALinkPrefix + "13332";
      public static string hcEcoPackageSelector = HelpALinkPrefix + "13333";
      public static string hcEcoDbEvolutionForm = HelpALinkPrefix + "13335";
      public static string hcEcoConfigureCleanPSForm = HelpALinkPrefix + "13336";
      public static string hcReferredECOPackages = HelpALinkPrefix + "13337";
      public static string hcCodegenAutoform = HelpALinkPrefix + "13338";
      public static string hcEcoPrototyper = HelpALinkPrefix + "13339";
   }
}
