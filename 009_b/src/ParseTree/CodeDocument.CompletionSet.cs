namespace ParseTree
{
    // The editor's completion window (012 CompletionSet) asks for a new parse once while it waits
    // for typing to pause, and marks that it did so until the list is built.
    public partial class CodeDocument
    {
        /// <summary>A parse was asked for a completion trigger that is not dispatched yet.</summary>
        public bool CompletionParsePending { get; set; }

        /// <summary>
        /// Whether the completion window can build its list from the code model now: Implementation
        /// when no parse is pending or running (State is Parsed), else None.
        /// </summary>
        public CodeModelReadiness Readiness
        {
            get { return State == ConstantKind.Parsed ? CodeModelReadiness.Implementation : CodeModelReadiness.None; }
        }

        /// <summary>Parses the text again at once (ScheduleLoad with no delay).</summary>
        public void ParseNow()
        {
            ScheduleLoad(0);
        }
    }

    /// <summary>The code model's readiness as the completion window reads it (CodeDocument.Readiness).</summary>
    public enum CodeModelReadiness
    {
        /// <summary>A parse of the text is pending or running.</summary>
        None,
        /// <summary>The last parse is current: the list is built at once.</summary>
        Implementation
    }
}
