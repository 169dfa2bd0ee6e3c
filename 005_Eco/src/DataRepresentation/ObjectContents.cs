/*
 * Stores one object's state as an id, an ExistenceState, a read-only flag, a timestamp and a list
 * of member values addressed by index. A member slot is in one of three states: unassigned (beyond
 * the list or holding null), assigned to null (holding the private NullValue sentinel), or
 * assigned to a value. SetMember pads gaps with unassigned slots and maps null to the sentinel.
 * GetMember maps the sentinel back to null and throws MemberNotAssignedException for unassigned
 * slots. Members that are AssociationEnds are the references rewritten by ApplyTranslationList.
 */
using System;
using System.Collections.Generic;

namespace Eco.DataRepresentation {

    /// <summary>
    /// Indicates whether an object exists, is new, or has been deleted.
    /// </summary>
    [Serializable()]
    public enum ExistenceState {
        /// <summary>
        /// The object exists in this context. Can for example say that an object has temporarily been removed,
        /// when it occurs in a transaction context.
        /// </summary>
        Existing,
        /// <summary>
        /// The object is new. Typically used in a transaction context.
        /// </summary>
        New,
        /// <summary>
        /// The object has been, permanently, deleted.
        /// </summary>
        Deleted
    }

    /// <summary>
    /// Represents the contents of an object.
    /// <para>
    /// The contents includes an <c>ObjectId</c> instance and a sequence of values. The values are serialized.
    /// Reference attributes are represented by <see cref="AssociationEnd"/>s, which can be either a 
    /// <c>SingleReferenceLink</c>, or a collection, i.e. an <c>EcoList</c>.
    /// </para>
    /// </summary>
    [Serializable()]
    public sealed class ObjectContents {

        /// <summary>
        /// Internal class used in this class.
        /// </summary>
        [Serializable()]
        private class NullValue {

            /// <exclude />
            public override bool Equals(object value) {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Any two NullValue instances compare equal, so a sentinel that comes back from
                // serialization as a new instance is still recognized.
                return value.GetType() == typeof(NullValue);
            }

            /// <exclude />
            public override int GetHashCode() {
                // A constant hash fits the rule that all NullValue instances are equal.
                return 1;
            }
        }

        /// <summary>
        /// Shared sentinel marking an assigned null, kept distinct from the plain null of an
        /// unassigned slot.
        /// </summary>
        private static readonly object internalNullValue = new NullValue();

        private ObjectId objectId;
        private ExistenceState existenceState;
        /// <summary>
        /// A null entry means unassigned; the sentinel means assigned to null.
        /// </summary>
        private List<object> members;
        private bool isReadOnly;

        /// <summary>
        /// -1 means no timestamp has been given.
        /// </summary>
        private int timestamp = -1;

        /// <summary>
        /// Creates a existing, empty (no members) object contents. This object contents is not read only and has 
        /// not been given a timestamp.
        /// </summary>
        /// <param name="objectId">The object identity of the object.</param>
        public ObjectContents(ObjectId objectId) {
            this.objectId = objectId;
            this.existenceState = ExistenceState.Existing;
            members = new List<object>();
        }

        /// <summary>
        /// Existence state.
        /// </summary>
        public ExistenceState ExistenceState {
            get { return existenceState; }
            set { existenceState = value; }
        }

        /// <summary>
        /// Returns the value of the <c>index</c>th member. Guaranteed not to return an instance of <c>MemberNotAssignedException</c>.
        /// </summary>
        /// <exception cref="MemberNotAssignedException">If the member is not assigned.</exception>
        /// <param name="index">Index.</param>
        /// <returns>Returns the value of the <c>index</c>th member.</returns>
        public object GetMember(int index) {
            object result = null;
            // An index at or past the end is treated like an unassigned slot, so e.g. GetMember(5)
            // on a three-member contents throws MemberNotAssignedException.
            if (index < members.Count)
                result = members[index];
            if (result == null)
                throw new MemberNotAssignedException();
            // The sentinel is turned back into null here, so callers never see it.
            if (result.Equals(internalNullValue))
                return null;
            return result;
        }

        /// <summary>
        /// Assigns a member value. If there is a gap of non-assigned slots, these are assigned the value <c>null</c>,
        /// which do <bf>not</bf> mean that the slots are considered equivalent to an assigned but <c>null</c>-valued
        /// slot.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="value">New value, can be <c>null</c>.</param>
        public void SetMember(int index, object value) {
            // Replacing null with the sentinel is what marks the slot as assigned.
            if (value == null)
                value = internalNullValue;
            // Example: with 1 member, SetMember(3, x) adds null at 1 and 2, then appends x at 3;
            // slots 1 and 2 stay unassigned.
            while (members.Count < index)
                members.Add(null);

            // Appends when the index is exactly the end, otherwise overwrites; this also reassigns
            // a slot that was padded or removed.
            if (members.Count == index)
                members.Add(value);
            else
                members[index] = value;
        }

        /// <summary>
        /// Tests whether a member has explicitly been assigned, that is, either with <see cref="SetMember"/> or by the constructor.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns><c>true</c> if the member has been assigned.</returns>
        public bool IsMemberAssigned(int index) {
            // True for a slot holding the sentinel, i.e. a member assigned null.
            return index < members.Count && members[index] != null;
        }

        /// <summary>
        /// Ensures that a certain member value is no longer explicitly assigned.
        /// </summary>
        /// <param name="index">Index.</param>
        public void RemoveMember(int index) {
            // Clears the slot to null instead of removing it, so later members keep their indexes
            // and MemberCount does not shrink.
            if (index < members.Count)
                members[index] = null;
        }

        /// <summary>
        /// Returns the number of members. This property can also be viewed as returning the index of the first
        /// element in the internal collection that has not been assigned.
        /// </summary>
        public int MemberCount {
            get {
                // Equals one more than the highest index ever passed to SetMember, counting padded
                // and removed slots, not the number of assigned members.
                return members.Count;
            }
        }

        /// <summary>
        /// Whether the object is read-only.
        /// </summary>
        public bool IsReadOnly {
            get {
                return isReadOnly;
            }
            set {
                isReadOnly = value;
            }
        }

        /// <summary>
        /// Timestamp, or -1 if no timestamp has been assigned. 
        /// </summary>
        public int Timestamp {
            get { return timestamp; }
            set { timestamp = value; }
        }

        /// <summary>
        /// Id of the object.
        /// <para>Can be used in the rare situations where the id must be changed, in order to inject the same contents executed
        /// under an new id.</para>
        /// </summary>
        public ObjectId ObjectId {
            get { return objectId; }
            // Changing it does not re-key any dictionary that holds this contents; Datablock
            // updates its key alongside.
            set { objectId = value;}
        }

        /// <summary>
        /// Used when translating data stored in the cache to something that can be stored in a database.
        /// </summary>
        /// <param name="translationList">A translation list. Must not be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException">If translationList is <c>null</c>.</exception>
        public void ApplyTranslationList(IdTranslationList translationList) {
            // Only members that are AssociationEnds are touched; plain values and unassigned slots
            // are left as they are.
            foreach (object o in members) {
                AssociationEnd assocEnd = o as AssociationEnd;
                if (assocEnd != null)
                    assocEnd.ApplyTranslationList(translationList);
            }
        }
    }
}
