namespace FrontEnd
{
  /// <summary>
  /// The routines the language provides without a declaration (assert, inc, length, typeOf...),
  /// as the completion provider matches an identifier against them (ResolveIntrinsic): each name
  /// as an upper-case key, and the key's hash, which is compared first.
  /// </summary>
  public static class IntrinsicNames
  {
    public static readonly string Assert = "ASSERT";
    public static readonly int AssertHash = CoreModel.Helpers.GetStringHash(Assert);
    public static readonly string Assigned = "ASSIGNED";
    public static readonly int AssignedHash = CoreModel.Helpers.GetStringHash(Assigned);
    public static readonly string Chr = "CHR";
    public static readonly int ChrHash = CoreModel.Helpers.GetStringHash(Chr);
    public static readonly string Coalesce = "COALESCE";
    public static readonly int CoalesceHash = CoreModel.Helpers.GetStringHash(Coalesce);
    public static readonly string Dec = "DEC";
    public static readonly int DecHash = CoreModel.Helpers.GetStringHash(Dec);
    public static readonly string Default = "DEFAULT";
    public static readonly int DefaultHash = CoreModel.Helpers.GetStringHash(Default);
    public static readonly string DisposeAndNil = "DISPOSEANDNIL";
    public static readonly int DisposeAndNilHash = CoreModel.Helpers.GetStringHash(DisposeAndNil);
    public static readonly string FutureAssigned = "FUTUREASSIGNED";
    public static readonly int FutureAssignedHash = CoreModel.Helpers.GetStringHash(FutureAssigned);
    public static readonly string High = "HIGH";
    public static readonly int HighHash = CoreModel.Helpers.GetStringHash(High);
    public static readonly string Iif = "IIF";
    public static readonly int IifHash = CoreModel.Helpers.GetStringHash(Iif);
    public static readonly string Inc = "INC";
    public static readonly int IncHash = CoreModel.Helpers.GetStringHash(Inc);
    public static readonly string Length = "LENGTH";
    public static readonly int LengthHash = CoreModel.Helpers.GetStringHash(Length);
    public static readonly string Low = "LOW";
    public static readonly int LowHash = CoreModel.Helpers.GetStringHash(Low);
    public static readonly string Ord = "ORD";
    public static readonly int OrdHash = CoreModel.Helpers.GetStringHash(Ord);
    public static readonly string SizeOf = "SIZEOF";
    public static readonly int SizeOfHash = CoreModel.Helpers.GetStringHash(SizeOf);
    public static readonly string TypeOf = "TYPEOF";
    public static readonly int TypeOfHash = CoreModel.Helpers.GetStringHash(TypeOf);
    public static readonly string Unquote = "UNQUOTE";
    public static readonly int UnquoteHash = CoreModel.Helpers.GetStringHash(Unquote);
    public static readonly string ValueOrDefault = "VALUEORDEFAULT";
    public static readonly int ValueOrDefaultHash = CoreModel.Helpers.GetStringHash(ValueOrDefault);
  }
}
