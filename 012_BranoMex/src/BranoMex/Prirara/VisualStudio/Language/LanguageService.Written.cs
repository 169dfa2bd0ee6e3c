namespace BranoMex.Prirara.VisualStudio.Language
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// The references page shown under Mono (LanguageService.GetServiceHandle hands out its window
  /// handle by this class's GUID): one page for the session, made the first time it is asked for.
  /// </summary>
  [ComVisible(true), Guid("715F05D4-6B9B-4E6D-BB24-15BA4128D1F9")]
  public class MonoReferencePage : PropertyPages.PropertyPage
  {
    private static MonoReferencePage fInstance;

    public static IntPtr GetInstanceHandle()
    {
      if (fInstance == null || fInstance.IsDisposed)
        fInstance = new MonoReferencePage();
      return fInstance.Handle;
    }
  }
}
