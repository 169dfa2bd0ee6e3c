/*
 * Immutable pair of an integer version and a Guid; None is one shared instance with version -1 and
 * an empty Guid.
 */
using System;

namespace Eco.Persistence
{
	[Serializable]
	public sealed class SyncVersion
	{
		public SyncVersion(int version, Guid guid)
		{
			m_Version = version;
			m_Guid = guid;
		}

		public int Version
		{
			get
			{
				return m_Version;
			}
		}

		public Guid Guid
		{
			get
			{
				return m_Guid;
			}
		}

		public static SyncVersion None
		{
			get
			{
				return c_None;
			}
		}

		readonly int m_Version;
		readonly Guid m_Guid;
		static readonly SyncVersion c_None = new SyncVersion(-1, Guid.Empty);
	}
}
