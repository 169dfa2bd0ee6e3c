namespace CoreModel
{
    /// <summary>
    /// What CompilerProject asks the engine about a place in the source (IsMessageShown /
    /// IsDelphiCompatibleAt): whether a message is shown there, and whether the Delphi-compatible syntax holds there.
    /// </summary>
    public partial class Engine
    {
        /// <summary>
        /// Whether a message with that code is shown at that offset. The engine reads no directive
        /// that hides a message for a stretch of source, so every message is shown.
        /// </summary>
        public bool IsMessageShown(int offset, string code) { return true; }

        /// <summary>
        /// Whether the Delphi-compatible syntax holds at that offset (an interface's ['{GUID}'] read
        /// as a Guid attribute). The mode is set for the whole file.
        /// </summary>
        public bool IsDelphiCompatibleAt(int offset) { return DelphiCompatible; }
    }
}
