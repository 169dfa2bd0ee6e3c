namespace Eco.Logging
{
  /// <summary> Node definition for helper class which defines the set of possible categories for Framework trace events. </summary>
  public sealed class EcoTraceCategories
  {
    /// <summary>
    /// A private constructor stops instantiation; the class only holds constants and static
    /// helpers.
    /// </summary>
    private EcoTraceCategories() { }

    /// <summary> Category for Ocl trace messages. </summary>
    public const string Ocl = "Eco.Ocl";

    /// <summary> Category for trace messages concerning the SQL code generated. </summary>
    public const string Sql = "Eco.Sql";

    /// <summary> Category for SQL parameter values. </summary>
    public const string SqlParams = "Eco.SqlParams";
    
    /// <summary> Category for SQL relation constraint definition code. </summary>
    public const string SqlMeta = "Eco.SqlMeta";

    /// <summary> Category for trace messages concerning PMapper deserialization interpretations. </summary>
    public const string PMapper = "Eco.PMapper";

    /// <summary> Category for trace messages concerning association end region expansion. </summary>
    public const string Regions = "Eco.Regions";

    /// <summary> Category for trace messages concerning transaction validation. </summary>
    public const string Validation = "Eco.Validation";

    /// <summary> Returns whether the argument category is defined in this class, or not. </summary>
    /// <param name="category"> the string to consider </param>
    /// <returns>
    /// <br><term>true</term><description> if the argument is defined, which implies that custom listeners (or switches) cannot use this category name </description></br>
    /// <br><term>false</term><description> otherwise </description></br>
    /// </returns>
    public static bool IsEcoCategory(string category)
    {
      // Matching is exact and case-sensitive. SqlParams is included, although no switch is created
      // for it in EcoLogSwitches. Other names beginning with "Eco." are not matched.
      return category == Ocl ||
             category == Sql ||
             category == SqlParams ||
             category == PMapper ||
             category == Regions ||
             category == SqlMeta ||
             category == Validation;
    }

    /// <summary>
    /// This is mutable global state: setting Separator affects every user process-wide, with no
    /// synchronisation.
    /// </summary>
    private static string c_Separator = "===";

    /// <summary> The category separator used when writing the category in trace messages. </summary>
    public static string Separator
    {
      get { return c_Separator; }
      set { c_Separator = value; }
    }
  }

  /// <summary> Trace switch for Ocl tracing level. </summary>
  public class OclTraceSwitch : System.Diagnostics.BooleanSwitch
  {
    /// <summary>
    /// Internal constructors mean only this assembly can create switches; EcoLogSwitches holds the
    /// single instances.
    /// </summary>
    internal OclTraceSwitch(string displayName, string description)
      : base(displayName, description)
    { }
  }

  /// <summary> Trace switch for Sql tracing level. </summary>
  public class SqlTraceSwitch : System.Diagnostics.BooleanSwitch
  {
    internal SqlTraceSwitch(string displayName, string description)
      : base(displayName, description)
    { }
  }

  /// <summary> Trace switch for Sql meta information tracing level. </summary>
  public class SqlMetaTraceSwitch : System.Diagnostics.BooleanSwitch
  {
    internal SqlMetaTraceSwitch(string displayName, string description)
      : base(displayName, description)
    { }
  }

  /// <summary> Trace switch for PMapper tracing level. </summary>
  public class PMapperTraceSwitch : System.Diagnostics.BooleanSwitch
  {
    internal PMapperTraceSwitch(string displayName, string description)
      : base(displayName, description)
    { }
  }

  /// <summary> Trace switch for Region tracing level. </summary>
  public class RegionTraceSwitch : System.Diagnostics.BooleanSwitch
  {
    internal RegionTraceSwitch(string displayName, string description)
      : base(displayName, description)
    { }
  }

  /// <summary> Trace switch for Validation tracing level. </summary>
  public class ValidationTraceSwitch : System.Diagnostics.BooleanSwitch
  {
    internal ValidationTraceSwitch(string displayName, string description)
      : base(displayName, description)
    { }
  }

  /// <summary> Class for defining the Eco trace switches. </summary>
  public sealed class EcoLogSwitches
  {
    private static OclTraceSwitch c_OclTraceSwitch;
    private static SqlTraceSwitch c_SqlTraceSwitch;
    private static SqlMetaTraceSwitch c_SqlMetaTraceSwitch;
    private static PMapperTraceSwitch c_PMapperTraceSwitch;
    private static RegionTraceSwitch c_RegionTraceSwitch;
    private static ValidationTraceSwitch c_ValidationTraceSwitch;

    private EcoLogSwitches() { }

    /// <summary>
    /// The switches must exist before RestoreDefaultLogStates runs, because the property setters
    /// read their Enabled state.
    /// </summary>
    static EcoLogSwitches()
    {
      c_OclTraceSwitch = new OclTraceSwitch(EcoTraceCategories.Ocl, "OCL invocations");
      c_SqlTraceSwitch = new SqlTraceSwitch(EcoTraceCategories.Sql, "SQL invocations");
      c_SqlMetaTraceSwitch = new SqlMetaTraceSwitch(EcoTraceCategories.SqlMeta, "SQL meta manipulations");
      c_PMapperTraceSwitch = new PMapperTraceSwitch(EcoTraceCategories.PMapper, "PMapper activities");
      c_RegionTraceSwitch = new RegionTraceSwitch(EcoTraceCategories.Regions, "Region expansion");
      c_ValidationTraceSwitch = new ValidationTraceSwitch(EcoTraceCategories.Validation, "Validation");
      // This applies DefaultLogState (false) to every switch. The setters skip the write when the
      // value already matches.
      RestoreDefaultLogStates();
    }

    /// <summary> Restores all log states to their default values. </summary>
    public static void RestoreDefaultLogStates()
    {
      // There is no entry for SqlParams because no switch exists for that category.
      LogOcl = DefaultLogState;
      LogSql = DefaultLogState;
      LogSqlMeta = DefaultLogState;
      LogRegions = DefaultLogState;
      LogPMapper = DefaultLogState;
      LogValidation = DefaultLogState;
    }

    private static void DoSetLogOcl(bool value)
    {
      c_OclTraceSwitch.Enabled = value;
    }
    private static void DoSetLogSql(bool value)
    {
      c_SqlTraceSwitch.Enabled = value;
    }
    private static void DoSetLogSqlMeta(bool value)
    {
      c_SqlMetaTraceSwitch.Enabled = value;
    }
    private static void DoSetLogPMapper(bool value)
    {
      c_PMapperTraceSwitch.Enabled = value;
    }
    private static void DoSetLogRegions(bool value)
    {
      c_RegionTraceSwitch.Enabled = value;
    }

    private static void DoSetLogValidations(bool value)
    {
      c_ValidationTraceSwitch.Enabled = value;
    }

    /// <summary> Gets or sets the switch for Ocl tracing. </summary>
    public static bool LogOcl
    {
      get { return c_OclTraceSwitch.Enabled; }
      // The write is skipped when the value is unchanged, so DoSetLogOcl runs only on real
      // transitions.
      set { if (c_OclTraceSwitch.Enabled != value) DoSetLogOcl(value); }
    }

    /// <summary> Gets or sets the switch for Sql tracing. </summary>
    public static bool LogSql
    {
      get { return c_SqlTraceSwitch.Enabled; }
      set { if (c_SqlTraceSwitch.Enabled != value) DoSetLogSql(value); }
    }

    /// <summary> Gets or sets whether SQL meta information should be traced. </summary>
    public static bool LogSqlMeta
    {
      get { return c_SqlMetaTraceSwitch.Enabled; }
      set { if (c_SqlMetaTraceSwitch.Enabled != value) DoSetLogSqlMeta(value); }
    }

    /// <summary> Gets or sets the switch for PMapper tracing. </summary>
    public static bool LogPMapper
    {
      get { return c_PMapperTraceSwitch.Enabled; }
      set { if (c_PMapperTraceSwitch.Enabled != value) DoSetLogPMapper(value); }
    }

    /// <summary> Gets or sets the switch for Region expansion tracing. </summary>
    public static bool LogRegions
    {
      get { return c_RegionTraceSwitch.Enabled; }
      set { if (c_RegionTraceSwitch.Enabled != value) DoSetLogRegions(value); }
    }

    /// <summary> Gets or sets the switch for Validation tracing. </summary>
    public static bool LogValidation
    {
      get { return c_ValidationTraceSwitch.Enabled; }
      set { if (c_ValidationTraceSwitch.Enabled != value) DoSetLogValidations(value); }
    }

    /// <summary> Default value used for enabling or disabling traces. </summary>
    public static bool DefaultLogState
    {
      // Always false, so tracing is off until a caller enables a switch.
      get { return false; }
    }
  }
}
