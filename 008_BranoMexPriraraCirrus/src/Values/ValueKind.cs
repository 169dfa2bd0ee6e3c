/*
 * Tags each form a Value can take: literals and self, variables split by where they are declared,
 * operators, typeof-style lookups, constructions, calls and statements.
 */
namespace BranoMex.Prirara.Cirrus.Values
{
    public enum ValueKind
    {
        Nil, Default, NotNil, Self, Type, LocalVar, BeginLocalVar, ExceptLocalVar, UsingLocalVar, LockingLocalVar, WithLocalVar, ForLocalVar, ForInLocalVar, ParamVar, Result, Data, BinValueOp, UnValueOp, StaticVar, FieldVar, Between, Range, TypeOf, MethodOf,
        FieldOf, ConstructorOf, Array, ArrayCtorCall, New, Proc, ProcPtr, SubArray, IIf, Length, SizeOf, Coalesce, Statement, NamedLocalValue, Undefined
    }
}
