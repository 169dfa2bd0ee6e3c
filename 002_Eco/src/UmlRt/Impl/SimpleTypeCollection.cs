/*
 * A collection of simple types that can also be looked up by CLR type. It serves as a classifier
 * collection by forwarding to its own members.
 */
using System;
using System.Collections.Generic;

namespace Eco.UmlRt.Impl
{
	public class SimpleTypeCollection :ModelElementCollectionBaseY<ISimpleType>, IClassifierCollection, ISimpleTypeCollection
	{
		public SimpleTypeCollection()
		{
		}

		/// <summary>
		/// One shared instance is returned on every access.
		/// </summary>
		public static SimpleTypeCollection Empty
		{
			get { return m_Empty; }
		}

		#region IClassifierCollection Members

		IClassifier IClassifierCollection.GetItemByName(string Name)
		{
			return GetItemByName(Name);
		}

		IClassifier IClassifierCollection.this[int index]
		{
			get
			{
				return this[index];
			}
		}

		#endregion
        #region IModelElementCollection<ISimpleType> Members

        /// <summary>
        /// Besides storing the item, indexes it by ObjectType, so a later type with the same
        /// ObjectType takes over that lookup entry.
        /// </summary>
        public override void Add(ISimpleType item)
        {
            base.Add(item);
            m_SimpleTypeByType[((IClassifier)item).ObjectType] = item;
        }
        #endregion

        #region ISimpleTypeCollection Members
        /// <summary>
        /// Returns null when no type was added for the given CLR type.
        /// </summary>
        public ISimpleType this[Type type]
        {
            get {
                ISimpleType result;
                m_SimpleTypeByType.TryGetValue(type, out result);
                return result; 
            }
            
        }
        #endregion

        #region Private fields

        Dictionary<Type, ISimpleType> m_SimpleTypeByType = new Dictionary<Type, ISimpleType>();
        private static SimpleTypeCollection m_Empty = new SimpleTypeCollection();
        #endregion
    }
}
