// Names the first commit's files give classes of 010 that stand under another name (each alias
// points at the one class; no second copy): the helper routines (SymbolHelpers, CodeHelpers =
// ڄ.Helpers, as StringHelper/CompilerHelpers were joined), a field (ItemRecord = ڄ.FieldSymbol)
// and two expression nodes of Prirara.Compiler. (UnaryOperator/BinaryOperator are Cirrus's enums
// in AspectBinding; the resolvers that mean ڄ.OperatorKind by them say so per file.)
global using SymbolHelpers = ڄ.Helpers;
global using CodeHelpers = ڄ.Helpers;
global using ItemRecord = ڄ.FieldSymbol;
global using NullExpression = Prirara.Compiler.NullExpression;
global using ConditionalExpression2 = Prirara.Compiler.ConditionalExpression2;
// The message codes (MessageId, ErrorCode = Metadata.OpCode, as the back end and the parsers
// joined them), the lookup relation (MemberFilter, TypeRelation = ڄ.TypeFindMethodsMask), a
// unary node's operator (UnaryKind = ڄ.OperatorKind) and a parameter (IParameterSymbol).
global using MessageId = Metadata.OpCode;
global using ErrorCode = Metadata.OpCode;
global using MemberFilter = ڄ.TypeFindMethodsMask;
global using TypeRelation = ڄ.TypeFindMethodsMask;
global using UnaryKind = ڄ.OperatorKind;
global using IParameterSymbol = ڄ.ParameterSymbol;
// A property's and an event's symbol (MemberResolver: what GetPropertyForMethod/GetEventForMethod answer).
global using IPropertySymbol = ڄ.IProperty;
global using IEventSymbol = ڄ.IEvent;
// A typed constant literal (TypeSynthesizer's ValueLiteral) is CodeModel.ConstantInitializer.
global using ValueLiteral = CodeModel.ConstantInitializer;
