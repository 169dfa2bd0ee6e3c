/*
 * Static debug switches, read once in the static constructor from an environment variable. The
 * value is split on semicolons, commas or spaces, and each word is matched case-insensitively.
 */
namespace ParseTree;

using System;

public static class PrecompilerDebug
{
	public static bool Enabled;
	public static bool FormDesigner;
	public static bool ASPDotNet;

	static PrecompilerDebug()
	{
		Enabled = false;
		FormDesigner = false;
		ASPDotNet = false;

		// The underscore-named variable is read first; the dotted name is used only when the first
		// is unset.
		var variable = Environment.GetEnvironmentVariable("BRANOMEX_PRIRARA_DEBUG");
		if (variable == null)
			variable = Environment.GetEnvironmentVariable("BranoMex.Prirara.DEBUG");

		if (variable != null)
		{
			var flags = variable.Split(new[] { ';', ',', ' ' } );
			foreach (var item in flags)
			switch (item.ToLowerInvariant())
			{
				case "debug":
				case "debugging":
					Enabled = true;
					break;

				case "formdesigner":
				case "fd":
					FormDesigner = true;
					Enabled = true;
					break;

				case "asp.net":
				case "asp":
				case "aspnet":
					ASPDotNet = true;
					Enabled = true;
					break;
			}
		}
	}
}
