namespace App.Codegen;

using CoreModel;
using Metadata;

/// <summary>
/// The codegen files report through EmitContext.Resolver under the name ReportError, which is the
/// validator's AddDiagnostic (an error at the node's position), as CompilerProject's own
/// ReportError is.
/// </summary>
internal static class ValidatorNames {
  public static ErrorMessage ReportError(this ValidatorBase validator, SourceLocation location, OpCode code, string text) {
    return validator.AddDiagnostic(location, code, text);
  }

  /// <summary>An error at a named argument (its position).</summary>
  public static ErrorMessage ReportError(this ValidatorBase validator, NamedArgument argument, OpCode code, string text) {
    return validator.AddDiagnostic(argument.Location, code, text);
  }

  /// <summary>The display name of an expression's type (ValidatorBase.DescribeType, as GetExpressionTypeName).</summary>
  public static string GetDisplayTypeName(this ValidatorBase validator, DisplayContext scope, ExpressionNode expression) {
    return validator.DescribeType(scope, expression);
  }

  /// <summary>
  /// Whether a source value converts to target: implicitly, or with isExplicit also by an explicit
  /// conversion (IsCompatible's widening form). ILMethods inserts a conversion node where only the
  /// explicit form holds.
  /// </summary>
  public static bool CanConvert(this ValidatorBase validator, TypeReference target, TypeReference source, System.Collections.Generic.IList<TypeReference> tags, bool isExplicit) {
    return validator.IsCompatible(target, source, tags, isExplicit);
  }

  /// <summary>ILMethods' name for the display name of an expression's type (DescribeType).</summary>
  public static string GetDisplayName(this ValidatorBase validator, DisplayContext scope, ExpressionNode expression) {
    return validator.DescribeType(scope, expression);
  }

  /// <summary>
  /// MainCode's name for ConvertConstantToType: a value stored into a place of type target is fitted
  /// to it (a constant converted, or null after its range error was reported).
  /// </summary>
  public static ExpressionNode ApplyImplicitConversion(this ValidatorBase validator, DisplayContext scope, ExpressionNode value, TypeReference target) {
    try { return validator.ConvertConstantToType(scope, value, target); }
    catch (EvaluationException) { return value; } // a constant of another kind ('text' for an Int32): the compatibility check reports it
  }

  // MainCode's forms of IsCompatible: no widening, with or without the generic arguments.
  public static bool IsCompatible(this ValidatorBase validator, TypeReference target, TypeReference source) {
    return validator.IsCompatible(target, source, null, false);
  }

  public static bool IsCompatible(this ValidatorBase validator, TypeReference target, TypeReference source, System.Collections.Generic.IList<TypeReference> tags) {
    return validator.IsCompatible(target, source, tags, false);
  }

  /// <summary>ExpressionPumper: the node has a place of its own (its address can be taken in place); self in a value type's method is one (argument 0 holds its address).</summary>
  public static bool IsAddressable(this ValidatorBase validator, MethodDefinition scope, ExpressionNode expression, bool validate) {
    if (expression != null && expression.ValueKind == ValueKind.Self && scope != null && !scope.IsStatic && scope.DeclaringType != null && scope.DeclaringType.IsValueType)
      return true;
    return validator.RequiresValidation(scope, expression, validate);
  }
}
