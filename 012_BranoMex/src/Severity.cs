/// <summary>
/// How a buffer command ends (BufferCommand.Execute's state) and, in BufferUtil's new-line
/// handling, what the next line's indent does: Hidden dedents, Info keeps, Warning indents, Error
/// and Fatal mean a command placed the caret itself.
/// </summary>
public enum Severity
{
	Hidden,
	Info,
	Warning,
	Error,
	Fatal,
}
