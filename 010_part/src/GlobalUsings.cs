// Names the first commit's files give classes of 010 that stand under another name (each alias
// points at the one class; no second copy): the helper routines (SymbolHelpers, CodeHelpers =
// CoreModel.Helpers, as StringHelper/CompilerHelpers were joined), a field (ItemRecord = CoreModel.FieldSymbol)
// and two expression nodes of Prirara.Compiler. (UnaryOperator/BinaryOperator are Cirrus's enums
// in AspectBinding; the resolvers that mean CoreModel.OperatorKind by them say so per file.)
global using SymbolHelpers = CoreModel.Helpers;
global using CodeHelpers = CoreModel.Helpers;
global using ItemRecord = CoreModel.FieldSymbol;
global using NullExpression = Prirara.Compiler.NullExpression;
global using ConditionalExpression2 = Prirara.Compiler.ConditionalExpression2;
// The message codes (MessageId, ErrorCode = Metadata.OpCode, as the back end and the parsers
// joined them), the lookup relation (MemberFilter, TypeRelation = CoreModel.TypeFindMethodsMask), a
// unary node's operator (UnaryKind = CoreModel.OperatorKind) and a parameter (IParameterSymbol).
global using MessageId = Metadata.OpCode;
global using ErrorCode = Metadata.OpCode;
global using MemberFilter = CoreModel.TypeFindMethodsMask;
global using TypeRelation = CoreModel.TypeFindMethodsMask;
global using UnaryKind = CoreModel.OperatorKind;
global using IParameterSymbol = CoreModel.ParameterSymbol;
// A property's and an event's symbol (MemberResolver: what GetPropertyForMethod/GetEventForMethod answer).
global using IPropertySymbol = CoreModel.IProperty;
global using IEventSymbol = CoreModel.IEvent;
// A typed constant literal (TypeSynthesizer's ValueLiteral) is CodeModel.ConstantInitializer.
global using ValueLiteral = CodeModel.ConstantInitializer;
