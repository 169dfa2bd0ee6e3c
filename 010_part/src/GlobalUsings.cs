// Names the first commit's files give classes of 010 that stand under another name (each alias
// points at the one class; no second copy): the helper routines (SymbolHelpers, CodeHelpers =
// ڄ.Helpers, as StringHelper/CompilerHelpers were joined), a field (ItemRecord = ڄ.FieldSymbol),
// the operator enum (UnaryOperator/BinaryOperator = ڄ.OperatorKind) and two expression nodes
// of Prirara.Compiler.
global using SymbolHelpers = ڄ.Helpers;
global using CodeHelpers = ڄ.Helpers;
global using ItemRecord = ڄ.FieldSymbol;
global using UnaryOperator = ڄ.OperatorKind;
global using BinaryOperator = ڄ.OperatorKind;
global using NullExpression = Prirara.Compiler.NullExpression;
global using ConditionalExpression2 = Prirara.Compiler.ConditionalExpression2;
