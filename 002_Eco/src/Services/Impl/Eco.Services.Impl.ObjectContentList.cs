/*
 * Maps each locator to its ObjectContent snapshot, forming the recorded content of one undo or
 * redo block. Entries are created on demand by GetEnsuredObjectContent and are never removed here.
 */
using System.Collections.Generic;
using Eco.Cache;
using Eco.UmlRt;
using Eco.Framework;

namespace Eco.Services.Impl
{
	public sealed class ObjectContentList
	{
		readonly Dictionary<Locator, ObjectContent> m_ObjectContentsList = new Dictionary<Locator, ObjectContent>();

		/// <summary>
		/// Null when the locator has no entry.
		/// </summary>
		public ObjectContent GetObjectContent(Locator locator)
		{
			if (!ContainsKey(locator))
				return null;
			return m_ObjectContentsList[locator];
		}

		public bool ContainsKey(Locator locator)
		{
			return m_ObjectContentsList.ContainsKey(locator);
		}

		public void EnsureObjectContent(Locator locator)
		{
			GetEnsuredObjectContent(locator);
		}

		/// <summary>
		/// A live view of the keys: adding a locator while enumerating it makes the enumeration
		/// throw.
		/// </summary>
		public ICollection<Locator> AllLocators
		{
			get { return m_ObjectContentsList.Keys; }
		}

        public ObjectContent GetEnsuredObjectContent(Locator locator)
        {
            ObjectContent objContent = GetObjectContent(locator);
            if (objContent == null)
            {
                objContent = new ObjectContent(locator);
                m_ObjectContentsList[locator] = objContent;
            }
            return objContent;
        }

        public bool ContainsData()
        {
            return m_ObjectContentsList.Count > 0;
        }
	}
}
