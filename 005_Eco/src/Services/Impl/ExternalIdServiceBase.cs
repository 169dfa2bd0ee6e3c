/*
 * Turns objects into text ids and back. An object whose id is a DefaultId becomes a class token
 * plus its key, with an "i64", "G" or "C" marker for Int64, Guid or SOAP-serialized keys. Any
 * other id is exposed as "$new$", this instance's Guid and an index into a list of locators, which
 * only the same activation, or one restored by DoDeserialize, can resolve. Subclasses map class
 * tokens to and from type-system indices. Cache, ObjectRepresentationProvider and
 * PersistenceHandler must be set before activation.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Collections.Generic;
using System.Globalization;

using Eco.DataRepresentation;
using Eco.ObjectRepresentation;
using Eco.Framework;
using Eco.Cache;

namespace Eco.Services.Impl
{
	public abstract class ExternalIdServiceBase : EcoSpacePartWithTypeSystem, IExternalIdService
	{
		private Guid m_Guid;

		private List<Locator> m_ExposedInternalLocators;

		private Dictionary<Locator, int> m_InternalIndexByLocator;

		private ICache m_Cache;

		private IObjectRepresentationProvider m_ObjectRepresentationProvider;

		private IPersistenceHandler m_PersistenceHandler;

		protected abstract string GetExternalClassId(IObject obj, Locator loc, ObjectId id);

		protected abstract int GetTopSortedIndex(string classId);

		public ExternalIdServiceBase(Eco.UmlRt.IEcoTypeSystem typeSystem) : base(typeSystem) { }

		/// <summary>
		/// Static, so SetSeparator changes the format for every instance at once. ObjectForId falls
		/// back to ':' when splitting on the current separator yields a single part.
		/// </summary>
		private static char separator = '!';

		public void SetSeparator(char newSeparator)
		{
			separator = newSeparator;
		}

		private static string newidtoken = "$new$";

		private static string nulltoken = "$null$";

		public ICache Cache
		{
			set
			{
				m_Cache = value;
			}
			get
			{
				return m_Cache;
			}
		}

		public IObjectRepresentationProvider ObjectRepresentationProvider
		{
			get
			{
				return m_ObjectRepresentationProvider;
			}
			set
			{
				m_ObjectRepresentationProvider = value;
			}
		}

		public IPersistenceHandler PersistenceHandler
		{
			get
			{
				return m_PersistenceHandler;
			}
			set
			{
				m_PersistenceHandler = value;
			}
		}

		protected override void DoActivate()
		{
			EnsurePropertySet(Cache, "Cache");
			EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
			EnsurePropertySet(PersistenceHandler, "PersistenceHandler");

			// A fresh Guid on each activation means "$new$" ids issued before a deactivation are
			// rejected afterwards.
			m_Guid = Guid.NewGuid();
			m_ExposedInternalLocators = new List<Locator>();
			m_InternalIndexByLocator = new Dictionary<Locator, int>();
		}

		protected override void DoDeactivate()
		{
			m_ExposedInternalLocators = null;
			m_InternalIndexByLocator = null;
		}

		protected override void DoDeserialize(Stream source)
		{
			// Activates first to create the empty collections, then replaces the new Guid with the
			// stored one so ids issued before serialization still match. The layout read here (16
			// Guid bytes, an Int32 count, then one ObjectId per locator in index order) must
			// mirror DoSerialize.
			DoActivate();
			BinaryReader reader = new BinaryReader(source);
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			m_Guid = new Guid(reader.ReadBytes(16));
			int count = reader.ReadInt32();
			for (int i=0; i<count; i++)
			{
				ObjectId id = formatter.Deserialize(source) as ObjectId;
				Locator loc = Cache.GetEnsuredLocatorById(id);
				m_ExposedInternalLocators.Add(loc);
				// The index is the list position, the same rule IdForObject uses.
				m_InternalIndexByLocator[loc] = m_ExposedInternalLocators.Count - 1;
			}
		}

		protected override void DoSerialize(Stream target, EcoSpaceSerializationConfig config)
		{
			BinaryWriter writer = new BinaryWriter(target);
			writer.Write(m_Guid.ToByteArray());
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			writer.Write(m_ExposedInternalLocators.Count);
			foreach (Locator loc in m_ExposedInternalLocators)
			{
				ObjectId id = loc.Id;
				formatter.Serialize(target, id);
			}
		}

		/// <summary>
		/// Helper function, serializes its input to a string with a header and footer. Should be able to handle anything serializable.
		/// </summary>
		private string GetSoapEnvelopeForId(DefaultId id)
		{
			SoapFormatter formatter = new SoapFormatter();
			MemoryStream memstream = new MemoryStream();

			// The key goes through the SOAP formatter as text, which ObjectForId reads back under
			// the "C" marker.
			formatter.FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;
			formatter.TypeFormat = System.Runtime.Serialization.Formatters.FormatterTypeStyle.XsdString;
			formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			formatter.Serialize(memstream, id.Key);

			memstream.Seek(0, System.IO.SeekOrigin.Begin);
			System.IO.StreamReader reader = new StreamReader(memstream);

			string s = reader.ReadToEnd();
			return s;
		}

		public string IdForObject(Eco.ObjectRepresentation.IObject obj)
		{
			EnsureActive();
			Locator loc = null;
			if (obj != null && obj.ObjectInstance != null)
				loc = ObjectRepresentationProvider.LocatorForIObject(obj.ObjectInstance);
			// A null object, one without an instance, or one with no locator all map to the null
			// token, which ObjectForId turns back into null.
			if (loc == null)
				return nulltoken;
			else
			{
				ObjectId id = loc.Id;

				if (id is DefaultId)
				{
					string classtoken = GetExternalClassId(obj, loc, id);

					// For class token "Person" and separator '!': Int32 key 42 gives "Person!42",
					// Int64 key 42 gives "Person!i64!42", and a Guid key gives "Person!G!"
					// followed by the Guid text.
					if (id.Key is Int32)
						return string.Format("{0}{1}{2}", classtoken, separator, id.Key.ToString());
					else if (id.Key is Int64)
						return string.Format("{0}{1}i64{1}{2}", classtoken, separator, id.Key.ToString());
					else if (id.Key is Guid)
						return string.Format("{0}{1}G{1}{2}", classtoken, separator, id.Key.ToString());
					else
					{
						string ss = GetSoapEnvelopeForId(id as DefaultId);
						return string.Format("{0}{1}C{1}{2}", classtoken, separator, ss);
					}
				}
				else
				{
					int index;
					// A locator seen before keeps its index, so repeated calls return the same id;
					// the list only grows until deactivation.
					if (!m_InternalIndexByLocator.TryGetValue(loc, out index))
					{
						m_ExposedInternalLocators.Add(loc);
						index = m_ExposedInternalLocators.Count-1;
						m_InternalIndexByLocator[loc] = index;
					}
					// For example, the first exposed locator gives "$new$!", then the Guid text,
					// then "!0". The index is written with the invariant culture.
					return string.Format("{0}{1}{2}{1}{3}", newidtoken, separator, m_Guid.ToString(), 
						index.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
			}
		}

		string IExternalIdService.IdForObject(IEcoObject obj)
		{
			return this.IdForObject(obj.AsIObject());
		}

		private object GetObjectIdKeyFromSoapEnvelope(string soapenvelope)
		{
			System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
			System.IO.MemoryStream memstream = new System.IO.MemoryStream();
			System.IO.StreamWriter writer = new StreamWriter(memstream);

			formatter.FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
			formatter.TypeFormat = System.Runtime.Serialization.Formatters.FormatterTypeStyle.XsdString;
			formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			writer.Write(soapenvelope);
			writer.Flush();
			
			memstream.Seek(0, System.IO.SeekOrigin.Begin);

			object res = formatter.Deserialize(memstream);
			return res;
		}

		IObjectInstance IExternalIdService.ObjectForId(string id)
		{
			if (id == null)
				throw new ArgumentNullException("id");

			EnsureActive();

			if (id == nulltoken)
				return null;
			else
			{
				// The limit of 3 keeps any separator inside the third part, such as in a SOAP
				// envelope, from splitting it further.
				string[] parts = id.Split(new char[] { separator }, 3);
				if (parts.Length == 1 && separator != ':')
				{
					parts = id.Split(new char[] { ':' }, 3);
				}
				ObjectId objid = null;
				if (parts[0] == newidtoken)
				{
					// A different Guid means the id came from another instance or an earlier
					// activation. A malformed Guid or index throws from the Guid constructor or
					// int.Parse.
					if (!(m_Guid.Equals(new Guid(parts[1]))))
						throw new ArgumentException(Eco.Interfaces.InterfacesStringRes.sInternalIDFromOtherEcoSpace);
					return ObjectRepresentationProvider.IObjectForLocator(m_ExposedInternalLocators[int.Parse(parts[2])]);
				}
				else
				{
					int sortedIndex = GetTopSortedIndex(parts[0]);
					// Ids naming an abstract class are rejected with ArgumentException.
					if (TypeSystem.AllClasses[sortedIndex].IsAbstract)
						throw new ArgumentException(Eco.Interfaces.InterfacesStringRes.sClassIsAbstract(TypeSystem.AllClasses[sortedIndex].Name));
					
					// The markers are tested before the plain Int32 form, which has only two parts
					// (e.g. "Person!42") and takes its key from parts[1].
					if (parts[1] == "C")
					{
						object objectid = GetObjectIdKeyFromSoapEnvelope(parts[2]);
						objid = new DefaultId(objectid, sortedIndex);
					}
					else if (parts[1] == "G")
						objid = new DefaultId(new Guid(parts[2]), sortedIndex);
					else if (parts.Length == 3 && parts[1] == "i64")
						objid = new DefaultId(Int64.Parse(parts[2]), sortedIndex);
					else
						objid = new DefaultId(int.Parse(parts[1]), sortedIndex);

					// Looks in the cache first. If no instance is found, a locator is ensured and
					// only the id is fetched from persistence before the lookup is repeated.
					IObjectInstance result = ObjectRepresentationProvider.IObjectForLocator(Cache.GetLocatorById(objid));
					if (result == null)
					{
						Locator[] locs = new Locator[] { Cache.GetEnsuredLocatorById(objid) };

						PersistenceHandler.Fetch(locs, new int[0], FetchStrategy.IdsOnly);
						result = ObjectRepresentationProvider.IObjectForLocator(locs[0]);
					}
					return result;
				}
			}
		}
	}
}
