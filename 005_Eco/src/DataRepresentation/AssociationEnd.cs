/*
 * Models the value of a reference member in serialized object contents: a single id, an indirect
 * pair of ids, one id list or two id lists. Every kind supports the same two operations, rewriting
 * its ids through an IdTranslationList and appending its ids to a caller's ObjectIdList, so
 * ObjectContents can translate or collect references without knowing which kind it holds. Single
 * ends skip null ids in both operations. Multi ends copy the caller's lists on construction, but
 * their List properties expose those internal copies directly.
 */
using System;
using System.Collections.Generic;

namespace Eco.DataRepresentation {

    /// <summary>
    /// Indicates either an associated value object or an <see cref="ObjectIdList"/>. 
    /// </summary>
    [Serializable]
    public abstract class AssociationEnd {

        /// <summary>
        /// Applies a translation list.
        /// This method changes the ids in the ecoid list. The operation may change the order of elements and
        /// also introduce elements with equal ids.
        /// </summary>
        /// <param name="translationList">A translation list. Must not be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException">If translationList is <c>null</c>.</exception>
        public abstract void ApplyTranslationList(IdTranslationList translationList);

        /// <summary>
        /// Adds all ids to the supplied <c>idList</c>.
        /// </summary>
        /// <param name="idList">Must not be <c>null</c></param>
        /// <exception cref="ArgumentNullException">If idList is null.</exception>
        public abstract void AddAllIds(ObjectIdList idList);

    }

    /// <summary>
    /// Models a reference to a (possibly <c>null</c>) object.
    /// </summary>
    [Serializable]
    public sealed class SingleAssociationEnd : AssociationEnd {
        /// <summary>
        /// Not readonly because ApplyTranslationList replaces it with the translated id.
        /// </summary>
        private ObjectId m_Id;
        /// <summary>
        /// Left unchanged by translation; only the id is rewritten.
        /// </summary>
        private readonly int m_OrderNo;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">Id. Can be <c>null</c>.</param>
        /// <param name="orderNo">Order number. Used for ordering when iterating over settings of referencing attributes in
        /// an <see cref="IEcoList"/></param>
        public SingleAssociationEnd(ObjectId id, int orderNo) {
            this.m_Id = id;
            this.m_OrderNo = orderNo;
        }

        /// <summary>
        /// Id. Can be <c>null</c>.
        /// </summary>
        public ObjectId Id {
            get { return m_Id; }
        }

        /// <summary>
        /// Order number
        /// </summary>
        public int OrderNo {
            get { return m_OrderNo; }
        }

        /// <summary>
        /// A null Id stays null, so an end pointing at no object survives translation unchanged;
        /// any other id is replaced by whatever TranslateToNewId returns for it.
        /// </summary>
        public override void ApplyTranslationList(IdTranslationList translationList) {
            if (translationList == null)
                throw new ArgumentNullException("translationList");
            if (Id != null)
                m_Id = translationList.TranslateToNewId(Id);
        }

        /// <summary>
        /// Appends at most one id; nothing is added for a null reference.
        /// </summary>
        public override void AddAllIds(ObjectIdList idList) {
            if (idList == null)
                throw new ArgumentNullException("idList");
            if (Id != null)
                idList.Add(Id);
        }
    }

    /// <summary>
    /// Models an indirect reference to a (possibly <c>null</c>) object.
    /// </summary>
    [Serializable]
    public sealed class IndirectSingleAssociationEnd : AssociationEnd {
        /// <summary>
        /// Both ids are translated and null-checked independently, so one can be null while the
        /// other is set.
        /// </summary>
        private ObjectId m_Id1;
        private ObjectId m_Id2;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id1">Id 1</param>
        /// <param name="id2">Id 2</param>
        public IndirectSingleAssociationEnd(ObjectId id1, ObjectId id2) {
            this.m_Id1 = id1;
            this.m_Id2 = id2;
        }

        /// <summary>
        /// Id 1
        /// </summary>
        public ObjectId Id1 {
            get { return m_Id1; }
        }

        /// <summary>
        /// Id 2
        /// </summary>
        public ObjectId Id2 {
            get { return m_Id2; }
        }

        /// <summary>
        /// Example: with Id1 = a and Id2 = null, only a is passed to TranslateToNewId and Id2 stays
        /// null.
        /// </summary>
        public override void ApplyTranslationList(IdTranslationList translationList) {
            if (translationList == null)
                throw new ArgumentNullException("translationList");
            if (Id1 != null)
                m_Id1 = translationList.TranslateToNewId(Id1);
            if (Id2 != null)
                m_Id2 = translationList.TranslateToNewId(Id2);
        }

        /// <summary>
        /// Appends Id1 before Id2, skipping whichever is null, so zero, one or two ids are added.
        /// </summary>
        public override void AddAllIds(ObjectIdList idList) {
            if (idList == null)
                throw new ArgumentNullException("idList");
            if (Id1 != null)
                idList.Add(Id1);
            if (Id2 != null)
                idList.Add(Id2);
        }
    }


    /// <summary>
    /// Represents a reference to a collection of objects.
    /// </summary>
    [Serializable]
    public sealed class MultiAssociationEnd : AssociationEnd {
        private ObjectIdList m_List;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list">Must not be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException">If list is null.</exception>
        public MultiAssociationEnd(ObjectIdList list) {
            if (list == null)
                throw new ArgumentNullException("list");
            // Cloning decouples this end from the caller's list: adding to the original afterwards
            // does not change List.
            m_List = list.Clone();
        }

        /// <summary>
        /// Id list, never <c>null</c>.
        /// </summary>
        public ObjectIdList List {
            get { return m_List; }
        }

        /// <summary>
        /// Translation happens in place on the internal list; a null translationList is rejected by
        /// ObjectIdList.ApplyTranslationList.
        /// </summary>
        public override void ApplyTranslationList(IdTranslationList translationList) {
            m_List.ApplyTranslationList(translationList);
        }

        /// <summary>
        /// A null idList is ignored; otherwise every id of List is appended in order, duplicates
        /// included.
        /// </summary>
        public override void AddAllIds(ObjectIdList idList) {
            if (idList == null)
                return;
            idList.AddList(List);
        }

    }

    /// <summary>
    /// Represents a reference to a collection of objects.
    /// </summary>
    [Serializable]
    public sealed class IndirectMultiAssociationEnd : AssociationEnd {
        private ObjectIdList m_List1;
        private ObjectIdList m_List2;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list1">Id list 1. Must not be <c>null</c>.</param>
        /// <param name="list2">Id list 2. Must not be <c>null</c></param>
        /// <exception cref="ArgumentNullException">If id list 1 or 2 are <c>null</c>.</exception>
        public IndirectMultiAssociationEnd(ObjectIdList list1, ObjectIdList list2) {
            if (list1 == null)
                throw new ArgumentNullException("list1");
            if (list2 == null)
                throw new ArgumentNullException("list2");
            // Both lists are copied so the end owns them; both null checks run first, so a null
            // second list never leaves a half-built object.
            m_List1 = list1.Clone();
            m_List2 = list2.Clone();
        }

        /// <summary>
        /// Id list 1, never <c>null</c>.
        /// </summary>
        public ObjectIdList List1 {
            get { return m_List1; }
        }

        /// <summary>
        /// Id list 2, never <c>null</c>
        /// </summary>
        public ObjectIdList List2 {
            get { return m_List2; }
        }

        /// <summary>
        /// Translates List1 fully before List2; both are changed in place.
        /// </summary>
        public override void ApplyTranslationList(IdTranslationList translationList) {
            List1.ApplyTranslationList(translationList);
            List2.ApplyTranslationList(translationList);
        }

        /// <summary>
        /// Appends all of List1 and then all of List2, keeping order and duplicates.
        /// </summary>
        public override void AddAllIds(ObjectIdList idList) {
            if (idList == null)
                throw new ArgumentNullException("idList");
            idList.AddList(List1);
            idList.AddList(List2);
        }

    }

}
