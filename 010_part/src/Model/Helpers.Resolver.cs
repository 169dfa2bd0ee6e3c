namespace CoreModel
{
	// The resolvers' name for a name's lookup key (MemberResolver2: call.SetName(name, NormalizeName(name))).
	public sealed partial class Helpers
	{
		/// <summary>A name's upper-case lookup key (ToUpperFast).</summary>
		public static string NormalizeName(string name)
		{
			return ToUpperFast(name);
		}
	}
}
