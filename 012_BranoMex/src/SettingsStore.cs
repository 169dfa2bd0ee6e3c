/*
 * Holds editor and code-generation options as static fields cached from a registry key. Assigning
 * Registry stores the key and reads every value, with a default for each missing entry. Getters
 * return the cached fields, and setters update both the field and the registry. Registry must be
 * assigned before any setter is used, since setters write through it. The SystemNamespaces list is
 * live and is written back only when SaveSystemNamespaces is called.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

public static class SettingsStore
{
  /// <summary>
  /// Namespace names, lowercased on load and on save, filled by LoadSettings and edited directly
  /// through SystemNamespaces.
  /// </summary>
  private static List<string> fSystemNamespaces = new List<string>();
  private static bool fUseSmartCase;
  private static bool fAutoCC;
  private static bool fAutoCCFull;
  private static bool fUseSmartBegin;
  private static bool fWrap;
  private static bool fAllTypesPrepend;
  private static bool fAllTypesIntfUses;
  private static bool fAllTypesImplUses;
  private static bool fDontPreselect;

  private static RegistryKey fKey;

  /// <summary>
  /// The setter does not just store the key: it loads every setting from it, and that load is what
  /// assigns fKey.
  /// </summary>
  public static RegistryKey Registry
  {
    get { return fKey; }
    set { LoadSettings(value); }
  }

  private static void LoadSettings(RegistryKey key)
  {
    // Any failure, such as a null key, ends loading silently: fields read before it keep their new
    // values, and later fields keep what they held.
    try
    {
      fKey = key;
      // Each value is read with its default as fallback and passed through Convert.ToBoolean,
      // which accepts both "True"/"False" strings and numeric values.
      fUseSmartCase = Convert.ToBoolean(Registry.GetValue("UseSmartCase", true));
      fAutoCC = Convert.ToBoolean(Registry.GetValue("AutoCC", false));
      fAutoCCFull = Convert.ToBoolean(Registry.GetValue("AutoCCFull", true));
      fDontPreselect = Convert.ToBoolean(Registry.GetValue("DontPreSelect", false));
      fUseSmartBegin = Convert.ToBoolean(Registry.GetValue("UseSmartBegin", true));
      fWrap = Convert.ToBoolean(Registry.GetValue("WrapRemainingLine", true));
      // Enum values are stored by name; an unknown name falls back to Off here without aborting
      // the rest of the load.
      try
      {
        fCaseBlockStyle = (SwitchState)Enum.Parse(typeof(SwitchState), Registry.GetValue("CaseBlockStyle", SwitchState.Off.ToString()).ToString());
      }
      catch
      {
        fCaseBlockStyle = SwitchState.Off;
      }
      fAllTypesFileShow = Convert.ToBoolean(Registry.GetValue("ShowAllTypes", true));
      fAllTypesPrepend = Convert.ToBoolean(Registry.GetValue("AllTypesPrepend", true));
      fAllTypesIntfUses = Convert.ToBoolean(Registry.GetValue("AllTypesIntfUses", false));
      fAllTypesImplUses = Convert.ToBoolean(Registry.GetValue("AllTypesImplUses", false));
      fNamespaceNewLine = Convert.ToBoolean(Registry.GetValue("NamespaceNewLine", true));
      try
      {
        fNamespaceSorting = (ViewMode)Enum.Parse(typeof(ViewMode), Registry.GetValue("NamespaceSorting", ViewMode.Alphabetical.ToString()).ToString());
      }
      catch
      {
        fNamespaceSorting = ViewMode.Alphabetical;
      }
      fSystemAtTop = Convert.ToBoolean(Registry.GetValue("SystemAtTop", true));
      // An empty or missing value yields the defaults system, microsoft and mono; otherwise the
      // string is lowercased and split on ';', so "system;mylib" gives two entries.
      string sfs = Registry.GetValue("SystemNamespaces", "").ToString();
      if (sfs == "")
      {
        fSystemNamespaces.Add("system");
        fSystemNamespaces.Add("microsoft");
        fSystemNamespaces.Add("mono");
      }
      else
        fSystemNamespaces.AddRange(sfs.ToLowerInvariant().Split(';'));
      fSubNamespaces = Convert.ToBoolean(Registry.GetValue("SubNamespaces", true));
      // Read back with Convert.ToInt32 from the DWord that SetLimitCMErrors writes; 0 is the
      // default.
      fLimitCMErrors = Convert.ToInt32(Registry.GetValue("LimitCMErrors", 0));
      // The default mask "str{0}" holds one format placeholder.
      fStringResourceNameMask = Registry.GetValue("StringResourceNameMask", "str{0}").ToString();
      fStringsToLocalResx = Convert.ToBoolean(Registry.GetValue("StringsToLocalResx", true));
    }
    catch
    {
    }
  }

  private static void SetStringsToLocalResx(bool value)
  {
    // Each setter changes the cached field first and then writes the registry, so a failed write
    // still leaves the field changed.
    fStringsToLocalResx = value;
    Registry.SetValue("StringsToLocalResx", value);
  }

  private static void SetStringResourceNameMask(String value)
  {
    fStringResourceNameMask = value;
    Registry.SetValue("StringResourceNameMask", value);
  }

  private static void SetLimitCMErrors(int value)
  {
    fLimitCMErrors = value;
    // The explicit DWord kind stores the number as an integer value.
    Registry.SetValue("LimitCMErrors", value, RegistryValueKind.DWord);
  }

  private static void SetSubNamespaces(bool value)
  {
    fSubNamespaces = value;
    // Written as "True" or "False" text; LoadSettings reads that form as well as the raw bool
    // other setters pass.
    Registry.SetValue("SubNamespaces", value.ToString());
  }

  private static void SetSystemAtTop(bool value)
  {
    fSystemAtTop = value;
    Registry.SetValue("SystemAtTop", value.ToString());
  }

  private static void SetNamespaceSorting(ViewMode value)
  {
    fNamespaceSorting = value;
    Registry.SetValue("NamespaceSorting", value.ToString());
  }

  private static void SetNamespaceNewLine(bool value)
  {
    fNamespaceNewLine = value;
    Registry.SetValue("NamespaceNewLine", value.ToString());
  }

  private static void SetCaseBlockStyle(SwitchState value)
  {
    fCaseBlockStyle = value;
    // Written by name so the Enum.Parse in LoadSettings can read it back.
    Registry.SetValue("CaseBlockStyle", value.ToString());
  }

  private static void SetAllTypesImplUses(bool value)
  {
    fAllTypesImplUses = value;
    Registry.SetValue("AllTypesImplUses", value);
  }

  private static void SetAllTypesIntfUses(bool value)
  {
    fAllTypesIntfUses = value;
    Registry.SetValue("AllTypesIntfUses", value);
  }

  private static void SetAllTypesPrepend(bool value)
  {
    fAllTypesPrepend = value;
    Registry.SetValue("AllTypesPrepend", value);
  }

  private static void SetAllTypesFileShow(bool value)
  {
    fAllTypesFileShow = value;
    Registry.SetValue("ShowAllTypes", value);
  }

  private static void SetWrap(bool value)
  {
    fWrap = value;
    Registry.SetValue("WrapRemainingLine", value);
  }

  private static void SetUseSmartBegin(bool value)
  {
    fUseSmartBegin = value;
    Registry.SetValue("UseSmartBegin", value);
  }

  private static void SetAutoCCFull(bool value)
  {
    fAutoCCFull = value;
    Registry.SetValue("AutoCCFull", value);
  }

  private static void SetAutoCC(bool value)
  {
    fAutoCC = value;
    Registry.SetValue("AutoCC", value);
  }

  private static void SetUseSmartCase(bool value)
  {
    fUseSmartCase = value;
    Registry.SetValue("UseSmartCase", value);
  }

  private static void SetDontPreSelect(bool value)
  {
    fDontPreselect = value;
    Registry.SetValue("DontPreSelect", value.ToString());
  }

  public static void SaveSystemNamespaces()
  {
    // Joins the live list with ';' and lowercases it, the same format LoadSettings splits; edits
    // made through SystemNamespaces are lost unless this is called.
    Registry.SetValue("SystemNamespaces", string.Join(";", fSystemNamespaces.ToArray()).ToLowerInvariant());
  }

  public static bool UseSmartCase { get { return fUseSmartCase; } set { SetUseSmartCase(value); } }
  public static bool AutoCc { get { return fAutoCC; } set { SetAutoCC(value); } }
  public static bool AutoCcFull { get { return fAutoCCFull; } set { SetAutoCCFull(value); } }
  public static bool UseSmartBegin { get { return fUseSmartBegin; } set { SetUseSmartBegin(value); } }
  public static bool WrapRemainingLine { get { return fWrap; } set { SetWrap(value); } }
  private static SwitchState fCaseBlockStyle;
  public static SwitchState CaseBlockStyle { get { return fCaseBlockStyle; } set { SetCaseBlockStyle(value); } }
  public static bool ShowAllTypes { get { return fAllTypesFileShow; } set { SetAllTypesFileShow(value); } }
  public static bool AllTypesPrepend { get { return fAllTypesPrepend; } set { SetAllTypesPrepend(value); } }
  public static bool AllTypesIntfUses { get { return fAllTypesIntfUses; } set { SetAllTypesIntfUses(value); } }
  public static bool AllTypesImplUses { get { return fAllTypesImplUses; } set { SetAllTypesImplUses(value); } }
  public static bool DontPreSelect { get { return fDontPreselect; } set { SetDontPreSelect(value); } }
  private static bool fAllTypesFileShow;
  public static bool NamespaceNewLine { get { return fNamespaceNewLine; } set { SetNamespaceNewLine(value); } }
  private static ViewMode fNamespaceSorting;
  public static ViewMode NamespaceSorting { get { return fNamespaceSorting; } set { SetNamespaceSorting(value); } }
  private static bool fSystemAtTop;
  public static bool SystemAtTop { get { return fSystemAtTop; } set { SetSystemAtTop(value); } }
  /// <summary>
  /// Returns the live list, not a copy, so callers edit the stored setting directly.
  /// </summary>
  public static List<string> SystemNamespaces { get { return fSystemNamespaces; } }
  private static bool fNamespaceNewLine;
  private static int fLimitCMErrors;
  private static bool fSubNamespaces;
  private static string fStringResourceNameMask;
  /// <summary>
  /// Read by WriteFile and ProcessTemplateFile to choose between the include namespace and the
  /// target namespace.
  /// </summary>
  public static bool SubNamespaces { get { return fSubNamespaces; } set { SetSubNamespaces(value); } }
  public static int LimitCmErrors { get { return fLimitCMErrors; } set { SetLimitCMErrors(value); } }
  public static string StringResourceNameMask { get { return fStringResourceNameMask; } set { SetStringResourceNameMask(value); } }
  private static bool fStringsToLocalResx;
  public static bool StringsToLocalResx { get { return fStringsToLocalResx; } set { SetStringsToLocalResx(value); } }
}
