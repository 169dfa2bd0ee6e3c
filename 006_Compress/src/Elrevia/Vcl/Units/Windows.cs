/*
 * Binds kernel32 functions for loading and freeing a library and for reading the tick count, and
 * defines the folder attribute bit; the static constructor makes sure two other units are
 * initialized before this one.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Units
{
	internal sealed class Windows
	{
		/// <summary>
		/// The attribute bit FileGetAttr sets for a folder.
		/// </summary>
		internal const int FILE_ATTRIBUTE_DIRECTORY = 0x10;

		
		[DllImport("kernel32.dll", EntryPoint="FreeLibrary", CharSet=CharSet.Ansi, SetLastError=true)]
		[System.Security.SuppressUnmanagedCodeSecurity()]
		internal extern static Elrevia.Delphi.LongBool FreeLibrary([Elrevia.Vcl.HMODULE()]System.Int32 hLibModule);
		
		/// <summary>
		/// Returns milliseconds since system start as uint, which wraps to zero after about 49.7
		/// days.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="GetTickCount", CharSet=CharSet.Ansi, SetLastError=true)]
		[System.Security.SuppressUnmanagedCodeSecurity()]
		internal extern static uint GetTickCount();
		
		/// <summary>
		/// The handle comes back as Int32; zero means failure, with the cause available through the
		/// last Win32 error.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="LoadLibrary", CharSet=CharSet.Auto, SetLastError=true)]
		[System.Security.SuppressUnmanagedCodeSecurity()]
		[return: Elrevia.Vcl.HMODULE()]
		internal extern static System.Int32 LoadLibrary(System.String lpLibFileName);


		static Windows()
		{
			// The runtime runs each of these type initializers at most once, so this order only
			// guarantees they have finished before Initialize runs.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Types).TypeHandle);
			Initialize();
		}

		internal static void Initialize()
		{
		}


		#region lvar section

		private static class UnitVariables {
			private static Elrevia.Delphi.LongBool BOOL;
		}
	#endregion
	}
}
