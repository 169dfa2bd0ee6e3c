/*
 * Declares interop contracts used with the Visual Studio text manager: a COM key-value store
 * interface bound to an existing COM type by its GUID, a filter over text buffers, a delegate that
 * takes a line-change argument, several small enums and two lookup interfaces.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;

namespace App.Interop {

	/// <summary>
	/// Method order fixes each method's COM vtable slot after the IDispatch ones, so reordering,
	/// inserting or removing a method sends calls to the wrong native entry.
	/// </summary>
	[
		ComImport,
		Guid("4A791148-19E4-11d3-B86B-00C04F79F802"),
		InterfaceType( ComInterfaceType.InterfaceIsDual )
	]
	interface IKeyValueStore {
		/// <summary>
		/// With PreserveSig the native return value comes back as a plain int instead of being
		/// turned into an exception; methods without it throw when the call reports failure.
		/// </summary>
		[PreserveSig]
		int GetKeyCount();

		[PreserveSig]
		int ContainsKey([MarshalAs(UnmanagedType.BStr)] string key);

		void Clear();

		void Flush();

		void SetInt([MarshalAs(UnmanagedType.BStr)] string key, int value);

		void Remove([MarshalAs(UnmanagedType.BStr)] string key);

		void SetOption([MarshalAs(UnmanagedType.BStr)] string key, int value);

		void Delete([MarshalAs(UnmanagedType.BStr)] string key);

		void Lock([MarshalAs(UnmanagedType.BStr)] string key);

		void SetValue([MarshalAs(UnmanagedType.BStr)] string key, [MarshalAs(UnmanagedType.Interface)] object value);

		void Save();

		[return: MarshalAs(UnmanagedType.BStr)]
		string GetName();

		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFirstKey();

		[return: MarshalAs(UnmanagedType.BStr)]
		string GetLastKey();

		[return: MarshalAs(UnmanagedType.Interface)]
		object GetDefault();

		[return: MarshalAs(UnmanagedType.Interface)]
		object GetSnapshot();

		[return: MarshalAs(UnmanagedType.Interface)]
		object GetRoot();

		[return: MarshalAs(UnmanagedType.BStr)]
		string GetText([MarshalAs(UnmanagedType.BStr)] string key);

		[return: MarshalAs(UnmanagedType.BStr)]
		string Translate([MarshalAs(UnmanagedType.BStr)] string key);

		void Reset();

		void Begin();

		void End();

		void Commit();

		void Rename([MarshalAs(UnmanagedType.BStr)] string oldName, [MarshalAs(UnmanagedType.BStr)] string newName);

		void Load([MarshalAs(UnmanagedType.BStr)] string name);

		void Attach([MarshalAs(UnmanagedType.Interface)] object target);

		void Open([MarshalAs(UnmanagedType.BStr)] string key);

		void SetLength([MarshalAs(UnmanagedType.BStr)] string key, int value);

	}

	public interface ITextLinesFilter {
		bool CanHighlight(IVsTextLines lines);

		bool CanCollapse(IVsTextLines lines);

		// The span of the member at a position of the buffer the filter highlights (CanHighlight),
		// and the same for a position of the buffer it collapses (CanCollapse), mapped into the
		// highlighted one first; false for none.
		bool TryGetMemberSpan(SyntaxTree.TextPosition position, ref TextSpan span);

		bool TryMapMemberSpan(SyntaxTree.TextPosition position, ref TextSpan span);

	}

	internal enum ResultKind {
		Ok,
		Warning,
		Failed,
	}

	public enum DisplayMode {
		Normal,
	}

	public delegate void NotifyHandler(TextLineChangeArgs args);

	[
		Flags,
	]
	internal enum SearchOptions {
		/// <summary>
		/// All is Read | Write | Append, 1 + 2 + 4 = 7; ReadWrite and Modify both equal 1 | 2 = 3,
		/// so a stored 3 cannot tell them apart.
		/// </summary>
		All = 7,
		Write = 2,
		None = 0,
		ReadWrite = 3,
		Modify = 3,
		Append = 4,
		Read = 1,
	}
}

namespace App.Levels {
	/// <summary>
	/// Values follow declaration order, Low = 0 up to Fatal = 4, so moving a member changes its
	/// number.
	/// </summary>
	public enum Priority {
		Low,
		Normal,
		High,
		Critical,
		Fatal,
	}
}

namespace App.Lookup {
	public interface IItemSource
	{
		LookupItem Item {
			get;
		}

	}

	public interface IIndexedLookup {
		CoreModel.CustomAttribute GetEntry(int index);

		int Length {
			get;
		}

	}
}
