using System;
using System.Collections.Generic;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Framework;
using Eco.ObjectRepresentation;
using Eco.Persistence;

namespace Eco.Ocl.Impl
{
    /// <summary>
    /// A query written in OCL, handed to a persistence mapper: the expression, its light-weight tree
    /// (RootNode), the external variables it uses (Env) and the object (or objects) it was
    /// evaluated on. ClassId is the class of the objects asked for, -1 for a single value.
    /// </summary>
    [Serializable]
    public class TBoldOclCondition : AbstractCondition
    {
        private readonly string m_Expression;
        private readonly List<TBoldOLWVariableBinding> m_Env = new List<TBoldOLWVariableBinding>();
        private TBoldOLWNode m_RootNode;
        private ObjectIdList m_Context;

        public TBoldOclCondition(int classId, string expression)
            : base(classId)
        {
            m_Expression = expression;
        }

        public string Expression
        {
            get { return m_Expression; }
        }

        public List<TBoldOLWVariableBinding> Env
        {
            get { return m_Env; }
        }

        public TBoldOLWNode RootNode
        {
            get { return m_RootNode; }
            set { m_RootNode = value; }
        }

        /// <summary>The ids of the objects the expression was evaluated on; null when it had none.</summary>
        public ObjectIdList Context
        {
            get { return m_Context; }
        }

        /// <summary>Records the stored objects that root stands for (an object or an object list).</summary>
        public void AddToContext(IElement root, ICache cache, IObjectRepresentationProvider objectRepresentationProvider)
        {
            if (root == null)
                return;
            List<IObjectInstance> objects = new List<IObjectInstance>();
            if (root is IObjectList)
            {
                foreach (IObjectInstance obj in (IObjectList)root)
                    objects.Add(obj);
            }
            else if (root is IObject)
                objects.Add(((IObject)root).ObjectInstance);
            foreach (IObjectInstance obj in objects)
            {
                Locator locator = objectRepresentationProvider.LocatorForIObject(obj);
                if (locator == null)
                    continue;
                ObjectId id = cache.GetIdByLocator(locator);
                if (id == null || !id.IsStorable)
                    continue;
                if (m_Context == null)
                    m_Context = new ObjectIdList();
                m_Context.Add(id);
            }
        }
    }
}
