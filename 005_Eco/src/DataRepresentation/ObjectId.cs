/*
 * Defines object identity as a Key plus a ClassId, with three concrete kinds: InternalObjectId,
 * which is never storable, DefaultId, which is storable, and TimestampedDefaultId, a DefaultId
 * carrying a timestamp. Equality and hashing combine key and class id, plus the timestamp for the
 * DefaultId family. SerializeId and DeserializeId use a compact binary format: an IdType tag, then
 * for the three known kinds the class id, a KeyType tag, the key and an optional timestamp.
 * Unknown id or key types fall back to BinaryFormatter, and the two methods must stay in step.
 */
using System;
using System.IO;

using Eco.Exceptions;
using Eco.ObjectImplementation;
using Eco.Interfaces;
using Eco.Support;

namespace Eco.DataRepresentation {
		/// <summary>
		/// Base class for all ECO Ids. An ObjectId contains the information that uniquely identifies an object, 
		/// both to the ECO engine and in the database (or some other data store).
		/// </summary>
		[Serializable()]
		public abstract class ObjectId {

        /// <summary>
        /// SerializeId writes these values 0 to 3 as literals, so this order must stay as is.
        /// </summary>
        private enum KeyType {
            Integer,
            Guid,
            String,
            Other
        }

        /// <summary>
        /// Each value is written as an int, with None (0) meaning no id follows; reordering changes
        /// the stream format.
        /// </summary>
        private enum IdType {
            None,
            InternalObjectId,
            DefaultId,
            TimeStampedDefaultId,
            Other
        }

        /// <summary>
        /// An object that is used to uniquely identify an object together with <c>ClassId</c>. In data stores this usually
        /// corresponds to a primary key.
        /// <para>Read-only.</para>
        /// </summary>
        public object Key { get; private set; }

        /// <summary>
        /// An integer that uniquely identifies the (top-sorted) class to which the object belongs.
        /// <para>Read-only.</para>
        /// </summary>
        public int ClassId { get; private set; }

        /// <summary>
        /// Defines whether this Id may be stored in a reference to an object that is later persisted (becomes storable).
        /// A reference to an object below the top-level <c>EcoSpace</c> class must never be persisted.
        /// Either a stable id is assigned to the object, or the reference is set to <c>null</c> before the object is made
        /// persistent.
        /// </summary>
        public abstract bool IsStorable { get; }

        /// <summary>
        /// Returns a copy of this id with another class id.
        /// </summary>
        /// <param name="topSortedIndex">The class id of the copy.</param>
        /// <returns>The copy.</returns>
        public abstract ObjectId CloneWithClassId(int topSortedIndex);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="classId">Class id.</param>
        protected ObjectId(object key, int classId) {
            // The properties have private setters, so key and class id are fixed after
            // construction, which keeps hash codes stable while ids are dictionary keys.
            Key = key;
            ClassId = classId;
        }

        /// <exclude />
        public override int GetHashCode()
        {
            // Key is dereferenced, so a null key throws here.
            return Key.GetHashCode() ^ ClassId.GetHashCode();
        }

        /// <exclude />
        public override bool Equals(object obj)
        {
            ObjectId id = obj as ObjectId;
            // Requires the exact same runtime type, so an InternalObjectId and a DefaultId with
            // equal key and class id are not equal.
            if (id == null || obj.GetType() != this.GetType())
                return false;
            return Key.Equals(id.Key) && (ClassId == id.ClassId);
        }

        /// <summary>
        /// Timestamp. <c>Int.MaxValue</c> means uncommitted.
        /// </summary>
        public virtual int Timestamp {
            get {
                // The base always reports int.MaxValue; only TimestampedDefaultId overrides it.
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Compares <c>this</c> with another id.
        /// </summary>
        /// <param name="id">The id to compare with.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">If <paramref name="id"/> is <c>null</c>.</exception>
        public int Compare(ObjectId id) {
            if (id == null)
                throw new ArgumentNullException("id");
            // Keys of different types are ordered by type name, e.g. a Guid key sorts before an
            // Int32 key; ClassId is not compared at all.
            if (Key.GetType() != id.Key.GetType())
                return Key.GetType().Name.CompareTo(id.Key.GetType().Name);

            IComparable comp = Key as IComparable;
            // Same-typed comparable keys such as int, Guid or string use their own ordering; other
            // keys fall back to comparing their ToString results.
            if (comp != null)
                return comp.CompareTo(id.Key);
            else
                return string.Compare(Key.ToString(), id.Key.ToString());
        }

        /// <summary>
        /// Serializes an id to a stream.
        /// </summary>
        /// <param name="target">Target stream.</param>
        /// <param name="id">The id to be serialized.</param>
        public static void SerializeId(Stream target, ObjectId id) {
            BinaryWriter writer = new BinaryWriter(target);
            // DeserializeId maps the None tag written here back to a null result.
            if (id == null) {
                //int == 0 means that no ECO id follows.
                writer.Write((int)0);
            } else {
                IdType idtag = IdType.Other;
                Type t = id.GetType();
                // These are exact type tests, so a subclass of DefaultId other than
                // TimestampedDefaultId is tagged Other and written whole by BinaryFormatter.
                if (t == typeof(DefaultId))
                    idtag = IdType.DefaultId;
                else if (t == typeof(InternalObjectId))
                    idtag = IdType.InternalObjectId;
                else if (t == typeof(TimestampedDefaultId))
                    idtag = IdType.TimeStampedDefaultId;

                writer.Write((int)idtag);
                if (idtag == IdType.Other) {
                    // The formatter writes to the same target stream, so its output follows
                    // directly after the tag.
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter idFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    idFormatter.Serialize(target, id);
                } else {
                    // Layout for known kinds is class id, key-type tag, key, then a timestamp only
                    // for TimestampedDefaultId. Example: a DefaultId with int key 42 and class id
                    // 7 becomes the ints 2, 7, 0, 42.
                    writer.Write((int)id.ClassId);
                    t = id.Key.GetType();
                    if (t == typeof(int)) {//int
                        writer.Write((int)0);
                        writer.Write((int)id.Key);
                    } else if (t == typeof(Guid)) {//Guid
                        writer.Write((int)1);
                        // ToByteArray gives 16 bytes, which DeserializeId reads back with
                        // ReadBytes(16).
                        writer.Write(((Guid)id.Key).ToByteArray());
                    } else if (t == typeof(String)) {//string
                        writer.Write((int)2);
                        // BinaryWriter writes a length-prefixed string, matching ReadString on the
                        // reading side.
                        writer.Write((string)id.Key);
                    } else {//other
                        writer.Write((int)3);
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter keyFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        keyFormatter.Serialize(target, id.Key);
                    }
                    // The timestamp comes last, matching DeserializeId, which reads it only when
                    // constructing a TimestampedDefaultId.
                    if (idtag == IdType.TimeStampedDefaultId)
                        writer.Write(id.Timestamp);
                }
            }
        }

        /// <summary>
        /// Reads an id from a stream.
        /// </summary>
        /// <param name="source">The stream to read from.</param>
        /// <returns>The ObjectId read</returns>
        public static ObjectId DeserializeId(Stream source) {
            BinaryReader reader = new BinaryReader(source);
            // An unknown tag value is not rejected here; it reaches the default case of the id
            // switch below.
            IdType idtag = (IdType)reader.ReadInt32();
            ObjectId result;
            if (idtag == IdType.None)
                result = null;
            else if (idtag == IdType.Other) {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter idFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The as cast makes a deserialized object that is not an ObjectId come back as
                // null rather than throw.
                result = idFormatter.Deserialize(source) as ObjectId;
            } else {
                int classId = reader.ReadInt32();
                // Fields must be read in the order the writer produced them: class id, then key
                // type, then key.
                KeyType kt = (KeyType)reader.ReadInt32();

                object key;
                switch (kt) {
                    case KeyType.Integer:
                        key = reader.ReadInt32();
                        break;
                    case KeyType.String:
                        key = reader.ReadString();
                        break;
                    case KeyType.Guid:
                        key = new Guid(reader.ReadBytes(16));
                        break;
                    case KeyType.Other:
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter idFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        key = idFormatter.Deserialize(source);
                        break;
                    default:
                        // Reached for a key-type tag outside 0 to 3.
                        throw new InvalidOperationException(InterfacesStringRes.UnknownKeyType(kt.ToString()));
                }

                switch (idtag) {
                    case IdType.DefaultId:
                        result = new DefaultId(key, classId);
                        break;
                    case IdType.InternalObjectId:
                        result = new InternalObjectId(key, classId);
                        break;
                    case IdType.TimeStampedDefaultId:
                        // The timestamp is read only for this kind, because only this kind wrote
                        // one.
                        result = new TimestampedDefaultId(key, classId, reader.ReadInt32());
                        break;
                    default:
                        throw new InvalidOperationException(InterfacesStringRes.UnknownIdType(idtag.ToString()));
                }
            }

            return result;
        }
    }

    /// <summary>
    /// An id that is only stored (and meaningful) in virtual memory.
    /// </summary>
    [Serializable()]
    public sealed class InternalObjectId : ObjectId {

        /// <exclude />
        public override bool IsStorable {
            // Never storable, so per IsStorable a reference to such an id must not be persisted as
            // it is.
            get {
                return false;
            }
        }

        /// <exclude />
        public override ObjectId CloneWithClassId(int topSortedIndex) {
            // Keeps the key and only swaps the class id.
            return new InternalObjectId(this.Key, topSortedIndex);
        }

        /// <exclude />
        public InternalObjectId(object key, int classId) : base(key, classId) {
        }

    }

    /// <summary>
    /// Default implementation of <see cref="ObjectId"/>.
    /// </summary>
    [Serializable()]
    public class DefaultId : ObjectId {

        /// <exclude />
        public override bool IsStorable {
            get {
                return true;
            }
        }

        /// <exclude />
        public override ObjectId CloneWithClassId(int topSortedIndex) {
            return new DefaultId(this.Key, topSortedIndex);
        }

        /// <exclude />
        public DefaultId(object key, int classId) : base(key, classId) {
        }

        /// <exclude />
        public override bool Equals(object obj) {
            bool result = false;
            // Accepts DefaultId and TimestampedDefaultId and also compares Timestamp, so a plain
            // DefaultId (timestamp int.MaxValue) equals a TimestampedDefaultId only when the
            // latter's timestamp is int.MaxValue; an InternalObjectId is never equal.
            if (obj != null && ((obj.GetType() == typeof(DefaultId) || obj.GetType() == typeof(TimestampedDefaultId)))) {
                DefaultId d = obj as DefaultId;
                result = Key.Equals(d.Key) && ClassId == d.ClassId && Timestamp == d.Timestamp;
            } else {
                result = false;
            }
            return result;
        }

        /// <exclude />
        public override int GetHashCode() {
            // Mixing in Timestamp keeps hash codes consistent with Equals, which also compares
            // timestamps.
            return base.GetHashCode() ^ Timestamp;
        }

        /// <exclude />
        public DefaultId CloneWithTimestamp(int timestamp) {
            // int.MaxValue is the uncommitted value a plain DefaultId already reports, so no
            // timestamped subclass is needed; e.g. CloneWithTimestamp(5) gives a
            // TimestampedDefaultId with timestamp 5.
            if (timestamp == int.MaxValue) {
                return new DefaultId(Key, ClassId);
            }
            else {
                return new TimestampedDefaultId(Key, ClassId, timestamp);
            }
        }

    }

    /// <summary>
    /// <see cref="ObjectId"/> that contains a timestamp and is read-only.
    /// </summary>
    [Serializable()]
    public sealed class TimestampedDefaultId : DefaultId {
        private int timestamp;

        /// <exclude />
        public TimestampedDefaultId(object key, int classId, int timestamp) : base(key, classId) {
            this.timestamp = timestamp;
        }

        /// <exclude />
        public override int Timestamp {
            get {
                return timestamp;
            }
        }
        
        /// <exclude />
        public override ObjectId CloneWithClassId(int topSortedIndex) {
            // Keeps key and timestamp; only the class id changes.
            return new TimestampedDefaultId(Key, topSortedIndex, Timestamp);
        }
    }
}
