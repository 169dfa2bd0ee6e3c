namespace SyntaxTree
{
	/// <summary>
	/// The visibility section a member goes into. BufferUtil indexes its six insertion points by
	/// the values 0 to 5; None (no section chosen) lies outside them.
	/// </summary>
	public enum AccessLevel
	{
		Private = 0,
		Protected = 1,
		Assembly = 2,
		AssemblyAndProtected = 3,
		AssemblyOrProtected = 4,
		Public = 5,
		None = 6,
	}
}
