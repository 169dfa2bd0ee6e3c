namespace BranoMex.Prirara.Compiler {
	/// <summary>
	/// The COM face of PriraraVersion: the compiler's version for the IDE.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public interface IPriraraVersion {
		string GetVersion();
	}
}
