namespace b
{
    // The editor's completion window (012 CompletionSet) asks for a new parse once while it waits
    // for typing to pause, and marks that it did so until the list is built.
    public partial class CodeDocument
    {
        /// <summary>A parse was asked for a completion trigger that is not dispatched yet.</summary>
        public bool ᆋ { get; set; }

        /// <summary>Parses the text again at once (ScheduleLoad with no delay).</summary>
        public void ᆰ()
        {
            ScheduleLoad(0);
        }
    }
}
