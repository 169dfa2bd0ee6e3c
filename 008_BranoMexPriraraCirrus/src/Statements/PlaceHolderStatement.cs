/*
 * Marker statement that prints as "{PLACEHOLDER}" and encodes as a parameterless construction of
 * PlaceHolderStatement, so the marker keeps its kind through ToValue.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
    using System;
    using BranoMex.Prirara.Cirrus.Values;

    [Serializable]
    public class PlaceHolderStatement : Statement
    {
        public override Value ToValue(Value aServicesParameter, IServices aServices)
        {
            return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.PlaceHolderStatement"));
        }

        public override void BuildStatement(Int32 anIndent, System.Text.StringBuilder sb)
        {
            sb.Append(Spaces(anIndent) + "{PLACEHOLDER}");
        }

        #region Properties

        public override StatementKind Kind
        {
            get { return StatementKind.PlaceHolder; }
        }

        #endregion
    }
}
