namespace ڄ
{
	// What the IDE code model (009) asks of the helpers beyond the compiler's own use.
	public sealed partial class Helpers
	{
		/// <summary>
		/// A generic type's name without its arity: "List`1" gives "List"; a name without a
		/// backtick is returned as it is.
		/// </summary>
		public static string StripGenericSuffix(string name)
		{
			if (name == null) return null;
			int index = name.IndexOf('`');
			return index < 0 ? name : name.Substring(0, index);
		}
	}
}
