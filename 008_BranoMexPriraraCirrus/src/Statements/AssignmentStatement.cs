/*
 * Statement that assigns a source value to a destination. Without a destination it stands as the
 * bare source value. It prints as "dest := source" (or just the source), and ToValue turns it into
 * code that constructs the same statement again through the services.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
    using System;
    using BranoMex.Prirara.Cirrus.Values;

    [Serializable]
    public class AssignmentStatement : Statement
    {
        private Value p_Dest;
        private Value p_Source;


        public AssignmentStatement() : base() { }

        /// <summary>
        /// Dest stays null here, so the statement prints and encodes as the source value alone.
        /// </summary>
        public AssignmentStatement(Value aStandaloneValue) 
            : base() 
        {
            p_Source = aStandaloneValue; 
        }

        public AssignmentStatement(Value aDest, Value aSource)
            : base()
        {
            p_Source = aSource;
            p_Dest = aDest;
        }

        /// <summary>
        /// The destination and source Value objects are passed into the construction as they are,
        /// not re-encoded. The statement type is found again by its full name through
        /// aServices.GetType.
        /// </summary>
        public override Value ToValue(Value aServicesParameter, IServices aServices)
        {
            // Without a destination, the bare source value is rebuilt as a standalone statement.
            if (p_Dest != null)
                return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.AssignmentStatement"), p_Dest, p_Source);
            return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.StandaloneStatement"),
                p_Source);
        }

        /// <summary>
        /// With a destination at indent 2, this prints two spaces, the destination's text, " := ",
        /// then the source's text, with no trailing semicolon or newline.
        /// </summary>
        public override void BuildStatement(Int32 anIndent, System.Text.StringBuilder sb)
        {
            sb.Append(Spaces(anIndent));
            if (p_Dest != null)
            {
                // Appending a Value uses its ToString text.
                sb.Append(p_Dest);
                sb.Append(" := ");
            }
            sb.Append(p_Source);
        }

        #region Auto-Properties

        public Value Dest
        {
            get { return p_Dest; }
            set { p_Dest = value; }
        }

        public override StatementKind Kind
        {
            get
            {
                return StatementKind.Assignment;
            }
        }

        public Value Source
        {
            get { return p_Source; }
            set { p_Source = value; }
        }

        #endregion
    }
}
