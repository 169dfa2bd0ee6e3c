namespace App.Codegen;

using ڄ;
using Metadata;

/// <summary>
/// The codegen files report through EmitContext.Resolver under the names ggm and ReportError; both
/// are the validator's AddDiagnostic (an error at the node's position), as CompilerProject's own
/// ReportError is.
/// </summary>
internal static class ValidatorNames {
  public static ErrorMessage ggm(this ValidatorBase validator, SourceLocation location, OpCode code, string text) {
    return validator.AddDiagnostic(location, code, text);
  }

  public static ErrorMessage ReportError(this ValidatorBase validator, SourceLocation location, OpCode code, string text) {
    return validator.AddDiagnostic(location, code, text);
  }
}
