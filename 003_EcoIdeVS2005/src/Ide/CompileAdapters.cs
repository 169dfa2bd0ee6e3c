using System;

namespace Eco.Ide
{
	public delegate void PreCompileEventHandler(object sender, PreCompileArgs e);
	public delegate void PostCompileEventHandler(object sender, PostCompileArgs e);

	/// <summary>Tells which project is about to build; a null name stands for the whole solution.</summary>
	public class PreCompileArgs : EventArgs
	{
		readonly string m_ProjectName;
		bool m_Cancel;

		public PreCompileArgs(string projectName, bool cancel)
		{
			m_ProjectName = projectName;
			m_Cancel = cancel;
		}

		public string ProjectName { get { return m_ProjectName; } }
		public bool Cancel { get { return m_Cancel; } set { m_Cancel = value; } }
	}

	/// <summary>Tells which project was built and whether it succeeded; a null name stands for the solution.</summary>
	public class PostCompileArgs : EventArgs
	{
		readonly string m_ProjectName;
		readonly bool m_Success;
		readonly bool m_Cancelled;

		public PostCompileArgs(string projectName, bool success, bool cancelled)
		{
			m_ProjectName = projectName;
			m_Success = success;
			m_Cancelled = cancelled;
		}

		public string ProjectName { get { return m_ProjectName; } }
		public bool Success { get { return m_Success; } }
		public bool Cancelled { get { return m_Cancelled; } }
	}

	/// <summary>
	/// Base of the IDE-specific adapters that turn the IDE's build-begin events into
	/// PreCompileEventHandler calls. Equality follows the wrapped handler, so an adapter can be
	/// found again by its handler when unsubscribing.
	/// </summary>
	public class PreCompileAdapter
	{
		readonly PreCompileEventHandler m_FinalDestination;

		public PreCompileAdapter(PreCompileEventHandler finalDestination)
		{
			m_FinalDestination = finalDestination;
		}

		public PreCompileEventHandler FinalDestination
		{
			get { return m_FinalDestination; }
		}

		public override bool Equals(object obj)
		{
			PreCompileAdapter other = obj as PreCompileAdapter;
			return m_FinalDestination.Equals(other != null ? other.m_FinalDestination : obj);
		}

		public override int GetHashCode()
		{
			return m_FinalDestination.GetHashCode();
		}
	}

	/// <summary>Base of the adapters that turn the IDE's build-done events into PostCompileEventHandler calls.</summary>
	public class PostCompileAdapter
	{
		readonly PostCompileEventHandler m_FinalDestination;

		public PostCompileAdapter(PostCompileEventHandler finalDestination)
		{
			m_FinalDestination = finalDestination;
		}

		public PostCompileEventHandler FinalDestination
		{
			get { return m_FinalDestination; }
		}

		public override bool Equals(object obj)
		{
			PostCompileAdapter other = obj as PostCompileAdapter;
			return m_FinalDestination.Equals(other != null ? other.m_FinalDestination : obj);
		}

		public override int GetHashCode()
		{
			return m_FinalDestination.GetHashCode();
		}
	}
}
