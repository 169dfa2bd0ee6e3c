/*
 * Block of statements with its own local declarations. It prints as begin, an optional var
 * section, the statements separated by semicolons, then end. ToValue emits code that builds a
 * BeginStatement from an array of LocalVariable constructions and an array of each statement's own
 * ToValue result, so nested blocks are rebuilt recursively.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using BranoMex.Prirara.Cirrus.Values;

    [Serializable]
    public class BeginStatement : Statement
    {
        private List<LocalVariable> fLocals;
        private List<Statement> fStatements;

        #region Methods

        public BeginStatement()
            : base()
        {
            fStatements = new List<Statement>();
            fLocals = new List<LocalVariable>();
        }

        /// <summary>
        /// Unlike the next overload, this one does not check for null, so an explicitly null array
        /// makes AddRange throw ArgumentNullException.
        /// </summary>
        public BeginStatement(params Statement[] anItems)
            : base()
        {
            fStatements = new List<Statement>();
            fLocals = new List<LocalVariable>();

            fStatements.AddRange(anItems);
        }

        public BeginStatement(IEnumerable<LocalVariable> aLocals, params Statement[] anItems)
            : base()
        {
            fStatements = new List<Statement>();
            fLocals = new List<LocalVariable>();

            if (anItems != null)
                fStatements.AddRange(anItems);
            if (aLocals != null)
                fLocals.AddRange(aLocals);
        }

        /// <summary>
        /// Each local becomes a LocalVariable construction from its name and its type, encoded by
        /// TypeToValue. A local with a null type is encoded as a nil value.
        /// </summary>
        public override Value ToValue(Value aServicesParameter, IServices aServices)
        {
            ArrayValue v1 = new ArrayValue();
            for (int i = 0; i < fLocals.Count; i++)
                v1.Add(new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.LocalVariable"),
                    new DataValue(fLocals[i].Name),
                    TypeToValue(aServicesParameter, fLocals[i].Type)));
            ArrayValue v2 = new ArrayValue();
            for (int i = 0; i < fStatements.Count; i++)
                v2.Add(fStatements[i].ToValue(aServicesParameter, aServices));

            return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.BeginStatement"), v1, v2);
        }

        /// <summary>
        /// Returns the new statement's index. For example, adding to a block that has three
        /// statements returns 3.
        /// </summary>
        public Int32 Add(Statement aValue)
        {
            fStatements.Add(aValue);
            return fStatements.Count - 1;
        }

        /// <summary>
        /// The begin/end keywords are pulled two columns left of the given indent, but never below
        /// 2 once past it. Indent 4 puts begin and end at 2 and the body at 4. Indent 2 is not
        /// reduced, so begin is at 2 and the body at 4. Indent 0 puts begin at 0 and the body at 2.
        /// </summary>
        public override void BuildStatement(Int32 anIndent, StringBuilder sb)
        {
            if (anIndent > 2)
                anIndent -= 2;
            sb.AppendLine(Statement.Spaces(anIndent) + "begin");
            BuildStatementNoBegin(anIndent + 2, sb);
            sb.Append(Statement.Spaces(anIndent) + "end");
        }

        /// <summary>
        /// Locals with a null Type are left out of the printed var section, yet they stay in Locals
        /// and are still emitted by ToValue.
        /// </summary>
        public void BuildStatementNoBegin(Int32 anIndent, StringBuilder sb)
        {
            // The "var" header is printed only when there is a local to declare.
            if (Locals.Any(l => l.Type != null))
                sb.AppendLine(Statement.Spaces(anIndent) + "var");
            for (Int32 i = 0; i < Locals.Count; i++)
                if (Locals[i].Type != null)
                    sb.AppendLine(Statement.Spaces(anIndent + 2) + Locals[i].Name + ": " + Locals[i].Type.Fullname + ";");
            // The semicolon goes between statements only. For three statements a, b, c this prints
            // "a;", "b;", "c", each on its own line.
            for (Int32 i = 0; i < Count; i++)
            {
                this[i].BuildStatement(anIndent, sb);
                if (i != (Count - 1))
                    sb.Append(";");
                sb.AppendLine();
            }
        }

        /// <summary>
        /// Only the statements are cleared. Locals keeps its declarations.
        /// </summary>
        public void Clear()
        {
            fStatements.Clear();
        }

        public void Remove(Statement no)
        {
            // List.Remove drops only the first entry equal to the argument and does nothing if
            // there is none.
            fStatements.Remove(no);
        }

        public void RemoveAt(Int32 no)
        {
            fStatements.RemoveAt(no);
        }

        /// <summary>
        /// The flag goes to this block and to each contained statement. A nested block passes it on
        /// to its own children in turn.
        /// </summary>
        public override void SetOverflowCheckRecursive(Boolean aValue)
        {
            base.SetOverflowCheckRecursive(aValue);
            if (fStatements != null)
                foreach (var t in fStatements)
                    t.SetOverflowCheckRecursive(aValue);
        }

        #endregion

        #region Properties

        public int Count
        {
            get { return fStatements.Count; }
        }

        /// <summary>
        /// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public Statement this[int no]
        {
            get { return fStatements[no]; }
            set { fStatements[no] = value; }
        }

        public override StatementKind Kind
        {
            get { return StatementKind.Begin; }
        }

        /// <summary>
        /// This returns the live list, so callers add or remove declarations directly on it.
        /// </summary>
        public List<LocalVariable> Locals
        {
            get { return fLocals; }
        }
        #endregion
    }
}
