// The codegen files (App/Codegen/*) name the back end's and the model's kinds in their own
// vocabularies; these aliases point each name at the one enum or class that holds the kind.
// None of these names is declared anywhere else in the part.

// The stack operations IStackBuilder.EmitOperation takes (Builders.cs calls them Operation).
global using StackOp = App.Codegen.Operation;
global using SimpleOpCode = App.Codegen.Operation;
global using OpKind = App.Codegen.Operation;

// The primitive a conv instruction converts to (IStackBuilder.EmitConvert).
global using ConvOpCode = App.Codegen.ConversionTarget;
global using NumericConversion = App.Codegen.ConversionTarget;
global using NumericKind = App.Codegen.ConversionTarget;
global using ConversionKind = App.Codegen.ConversionTarget;

// The type-kind tests and display names (CoreModel.Helpers).
global using TypeCodes = CoreModel.Helpers;
global using TypeFormatter = CoreModel.Helpers;

// An operator's symbol for messages (ConstantValue.OperatorSymbol).
global using OperatorNames = CoreModel.ConstantValue;

// The unary operators are the model's one operator enum (GlobalUsings.cs has UnaryKind, and
// MemberFilter = TypeFindMethodsMask).
global using UnaryOperatorKind = CoreModel.OperatorKind;

// The model's helper routines (as GlobalUsings' SymbolHelpers/CodeHelpers) and its method list.
global using SymbolHelper = CoreModel.Helpers;
global using MemberList = CoreModel.MethodList;

// The warnings the code generator adds (ValidatorBase.AddWarning takes Metadata.ElementType).
global using NodeKind = Metadata.ElementType;

// A local of a method as the code generator reads it from MethodDefinition.Locals (the
// attribute-spec name is CodeModel.SymbolDefinition).
global using AttributeSpec = CodeModel.SymbolDefinition;

// How an argument is passed (ArgumentList.Add's mode).
global using ArgumentMode = CoreModel.ParameterMode;

// The type tests and comparisons of ExpressionEmitter (AreSameConstant, GetTypeRelation).
global using TypeUtils = CoreModel.Helpers;
