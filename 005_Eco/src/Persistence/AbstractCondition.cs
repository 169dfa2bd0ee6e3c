using System;

namespace Eco.Persistence
{
    /// <summary>
    /// A query handed to a persistence mapper: the class (by its internal index) whose objects are
    /// wanted, and the version to read them in (VersionConst.CurrentVersion for the latest).
    /// </summary>
    [Serializable]
    public abstract class AbstractCondition
    {
        readonly int m_ClassId;
        readonly int m_Version;

        protected AbstractCondition(int classId, int version)
        {
            m_ClassId = classId;
            m_Version = version;
        }

        protected AbstractCondition(int classId)
            : this(classId, VersionConst.CurrentVersion)
        {
        }

        public int ClassId
        {
            get { return m_ClassId; }
        }

        public int Version
        {
            get { return m_Version; }
        }
    }
}
