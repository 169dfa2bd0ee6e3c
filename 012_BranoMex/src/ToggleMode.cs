/// <summary>
/// How an Enter-key rule (BufferCommand.Execute) found the block below the caret to end: not at
/// all (Disabled), at a line shallower than the block, before which the closing text goes
/// (Enabled), or at a line at the block's own depth, which may already close it (Default).
/// </summary>
public enum ToggleMode
{
    Disabled,
    Enabled,
    Default,
}
