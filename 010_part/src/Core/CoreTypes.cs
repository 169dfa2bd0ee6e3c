namespace Core;

#region Import Directives

using System;
using CoreModel;
#endregion

/// <summary>
/// Contract for an item the build passes around; Payload is the only settable member, so any
/// consumer may replace it.
/// </summary>
public interface IBuildInfo {
  string Identifier { get; }
  /// <summary>The name the item is shown under (a unit's namespace as written).</summary>
  string DisplayName { get; }
  string[] Tokens { get; }
  object Payload { get; set; }
}

/// <summary>
/// Private is 0, so default(Visibility2) and an unset field read as Private.
/// </summary>
public enum Visibility2 : int {
  Private = 0,
  Public = 1,
  // a case statement's mode (ExprNodeF.CaseMode): labels are values (with ranges) or types
  ByValue = Private, ByType = Public,
  // an aspect's case statement (CompilerHost.BuildCase): its labels come resolved, values or ranges
  Both = 2,
}

internal enum BuildState : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
}

public enum RoutineKind : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  // what TypeParser.ParseRoutineDeclaration declares
  Class = Value0,
  Record = Value1,
  Interface = Value2,
}

/// <summary>
/// Members are listed out of numeric order; default(RoutineState) is Value0 even though it is
/// declared last.
/// </summary>
public enum RoutineState : int {
  Value1 = 1,
  Value2 = 2,
  Value0 = 0,
  // a class type's forward state as TypeParser reads it: declared in full, or only forward as a
  // class or as an interface
  None = Value0,
  ForwardClass = Value1,
  ForwardInterface = Value2,
}

public enum InferenceMode : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  // what ResolutionRules.ResolveExpression resolves a name as: anything, a value, a method reference
  None = Value0,
  Value = Value1,
  MethodReference = Value2,
}

/// <summary>
/// default(LookupResult) is Value0, so an uninitialised result reads as that member.
/// </summary>
public enum LookupResult : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  // ParseHelpers.ParseNameReference's results: an unknown single name (not read), a type (read),
  // a namespace (read), a dotted name whose last part is unknown or that ends in a namespace
  // prefix; the second names are ResolutionRules'.
  None = Value0,
  Type = Value1,
  Namespace = Value2,
  NamespacePrefix = Value3,
  SimpleName = None,
  Consumed = Type,
  DottedName = NamespacePrefix,
}

public enum DocNodeKind : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  // what DocCommentScanner stands on: the end, a tag, text, a comment, a CDATA section or processing instruction
  None = Value0, Element = Value1, Text = Value2, Comment = Value3, Other = Value4,
}

public enum DocNodeType : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  // the form of the tag DocCommentScanner stands on
  Opening = Value0, Closing = Value1, SelfClosing = Value2,
}

public interface IValidatable {
  bool Validate();
  bool IsValid { get; }
}

public interface IAssemblyResolver {
  /// <summary>
  /// Each read has a matching write by the same name, and every call carries the validator.
  /// </summary>
  byte[] ReadResource(ValidatorBase validator, string name);
  byte[] ReadManifest(ValidatorBase validator, string name);
  void WriteResource(ValidatorBase validator, string name, string value);
  void WriteManifest(ValidatorBase validator, string name, string value);
}
