namespace BranoMex.Prirara.Cirrus.Statements
{
    using System;
    using BranoMex.Prirara.Cirrus.Values;

    /// <summary>
    /// An assignment with no destination, so it prints as the bare value.
    /// </summary>
    [Serializable]
    public class StandaloneStatement : AssignmentStatement
    {
        public StandaloneStatement(Value aStandaloneValue) : base(aStandaloneValue) { }
    }
}
