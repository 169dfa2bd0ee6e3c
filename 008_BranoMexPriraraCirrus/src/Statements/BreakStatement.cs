/*
 * Statement that prints as "break" and encodes as a parameterless construction of BreakStatement.
 * It holds no state beyond the base class's overflow-check flag.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
    using System;
    using BranoMex.Prirara.Cirrus.Values;

    [Serializable]
    public class BreakStatement : Statement
    {
        public override void BuildStatement(Int32 anIndent, System.Text.StringBuilder sb)
        {
            sb.Append(Spaces(anIndent) + "break");
        }

        public override Value ToValue(Value aServicesParameter, IServices aServices)
        {
            return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.BreakStatement"));
        }

        #region Properties

        public override StatementKind Kind
        {
            get { return StatementKind.Break; }
        }

        #endregion
    }
}
