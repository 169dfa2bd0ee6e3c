/*
 * Resolves model elements from dotted names or from shortened forms of them. Install stores each
 * full name and every name made by dropping some of its leading segments while keeping the last
 * one. Entries come in three kinds: full, partial pointing at one full entry, and ambiguous
 * listing several full entries. The lookups differ in how they treat these kinds.
 * ElementByFullName accepts only full entries, ElementsByPartialName returns all candidates,
 * ElementByPartialName gives null on ambiguity and EnsuredElementByPartialName throws.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Eco.Interfaces;
using Eco.Support;

namespace Eco.UmlRt.Impl {
	///<summary>
	/// PartialNameDictionary used to get a model element from a partial usage name
	///</summary>
	public class PartialNameDictionary {
		/// <summary>
		/// Full and partial names share one dictionary with the default case-sensitive string
		/// comparison.
		/// </summary>
		readonly Dictionary<string, NameEntry> m_NameDictionary = new Dictionary<string, NameEntry>();
		static readonly char[] SplitChars = new char[] {'.'};

		///<summary>IModelElement indexed by its complete full name. return null if not found</summary>
		public IModelElement ElementByFullName(string fullName) {
			NameEntry nameEntry;
			// A partial or ambiguous entry under this key gives null, even though the key exists.
			if(m_NameDictionary.TryGetValue(fullName, out nameEntry) && nameEntry.IsFullName)
				return nameEntry.ModelElement;
			return null;
		}

		///<summary>IModelElements indexed by its partialName, return empty list if not found.</summary>
		public IModelElement[] ElementsByPartialName(string partialName) {
			NameEntry nameEntry;
			// Each call builds a new array, one element for a full or partial entry and all
			// candidates for an ambiguous one.
			if(m_NameDictionary.TryGetValue(partialName, out nameEntry))
				return nameEntry.ModelElements;
			return new IModelElement[0];
		}

		///<summary>return modelelement if only one element by this name</summary>
		public IModelElement ElementByPartialName(string partialName) {
			NameEntry nameEntry;
			// A full-name entry is not ambiguous, so complete names resolve here too.
			if (m_NameDictionary.TryGetValue(partialName, out nameEntry) && !nameEntry.IsAmbiguous)
				return nameEntry.ModelElement;
			return null;
		}

		/// <summary>
		/// ElementByPartialName for code generation, where partialName is expected to be correct, else error.
		/// </summary>
		public IModelElement EnsuredElementByPartialName(string partialName) {
			NameEntry nameEntry;
			 if(!m_NameDictionary.TryGetValue(partialName, out nameEntry) )
				 throw new InvalidOperationException(InterfacesStringRes.sNameNotDefined(partialName));
			// The exception message lists the full names of all candidates so the caller can
			// choose a longer name.
			if(nameEntry.IsAmbiguous)
				throw new InvalidOperationException(InterfacesStringRes.sNameAmbiguous(partialName, nameEntry.FullNames.SeparateStringCollection(", ", "[", "]")))
				;
			return nameEntry.ModelElement;
		}

		///<summary>install fullName to model element</summary>
		public void Install(string fullName, IModelElement modelElement) {
			var fullnameEntry = new FullNameEntry(fullName, modelElement);
			// The full entry replaces whatever the key held, including a partial or ambiguous
			// entry. A name without dots gets no partial names.
			m_NameDictionary[fullName] = fullnameEntry;
			var names = fullName.Split(SplitChars);
			if(names.Length > 1)
				InstallPartialNames(names, fullnameEntry);
		}

		void InstallPartialNames(string[] names, FullNameEntry fullnameEntry) {
			//generate partial names for names.lenth > 1
			var max = 1 << ( names.Length - 1 );
			for(var m = 0; m < max - 1; ++m) {
				var sb = new StringBuilder();
				for(var k = 0; k < names.Length - 1; ++k) {
					var mask = 1 << k;
					if(( m & mask ) != 0) {
						sb.Append(names[k]);
						sb.Append(".");
					}
				}
				sb.Append(names[names.Length - 1]);

				var partialName = sb.ToString();
				NameEntry partialNameEntry;
				// Precedence: a new key gets a partial entry and an ambiguous entry gains this
				// full name. A full-name entry is left alone, so complete names win over shortened
				// ones. A partial entry for another full name turns into an ambiguous pair. A
				// partial entry for this same full name, as when "T.T.X" yields "T.X" twice, stays
				// as it is.
				if(!m_NameDictionary.TryGetValue(partialName, out partialNameEntry))
					m_NameDictionary[partialName] = new PartialNameEntry(partialName, fullnameEntry);
				else if(partialNameEntry.IsAmbiguous) //add to ambiguous
					m_NameDictionary[partialName] = new AmbiguousNameEntry(partialNameEntry as AmbiguousNameEntry, fullnameEntry);
				else if(!partialNameEntry.IsFullName && (!(partialNameEntry is PartialNameEntry)
				//allow duplicates in same element, like "typesystem.typesystem.xxx"
				|| (partialNameEntry as PartialNameEntry).FullNameEntry!=fullnameEntry)) { //convert to ambiguous
					m_NameDictionary[partialName] = new AmbiguousNameEntry(partialNameEntry as PartialNameEntry, fullnameEntry);
				}
			}
		}


		/// <summary>
		/// Common shape of the three entry kinds; Name is the dictionary key the entry was stored
		/// under.
		/// </summary>
		abstract class NameEntry {
			public NameEntry(string name) {
				Name = name;
			}

			public readonly string Name;
			public abstract string FullName { get; }
			public abstract string[] FullNames { get; }
			public abstract IModelElement ModelElement { get; }
			public abstract IModelElement[] ModelElements { get; }
			public abstract bool IsFullName { get; }
			public abstract bool IsAmbiguous { get; }
		}

		class FullNameEntry : NameEntry {
			readonly IModelElement m_ModelElement;
			public override string FullName {
				get { return Name; }
			}
			public override string[] FullNames {
				get { return new string[] { Name }; }
			}
			public override IModelElement ModelElement {
				get { return m_ModelElement; }
			}
			public override IModelElement[] ModelElements {
				get { return new[] { m_ModelElement }; }
			}
			public override bool IsFullName {
				get { return true; }
			}
			public override bool IsAmbiguous {
				get { return false; }
			}

			public FullNameEntry(string name, IModelElement modelElement) : base(name) {
				m_ModelElement = modelElement;
			}
		}

		class PartialNameEntry : NameEntry {
			/// <summary>
			/// The single full entry this shortened name resolves to; every accessor forwards to
			/// it.
			/// </summary>
			public readonly FullNameEntry FullNameEntry;


			public PartialNameEntry(string name, FullNameEntry fullNameEntry) : base(name) {
				FullNameEntry = fullNameEntry;
			}

			public override string FullName {
				get { return FullNameEntry.FullName; }
			}

			public override string[] FullNames {
				get { return FullNameEntry.FullNames; }
			}

			public override IModelElement ModelElement {
				get { return FullNameEntry.ModelElement; }
			}

			public override IModelElement[] ModelElements {
				get { return FullNameEntry.ModelElements; }
			}

			public override bool IsFullName {
				get { return false; }
			}

			public override bool IsAmbiguous {
				get { return false; }
			}
		}

		class AmbiguousNameEntry : NameEntry {
			public readonly FullNameEntry[] FullNameEntries;
			readonly string m_Name;

			/// <summary>
			/// Built when a second full name claims a partial key: the earlier full entry comes
			/// first, then the new one.
			/// </summary>
			public AmbiguousNameEntry(PartialNameEntry partialNameEntry, FullNameEntry fullNameEntry)
				: base(partialNameEntry.Name) {
				FullNameEntries = new FullNameEntry[2];
				FullNameEntries[0] = partialNameEntry.FullNameEntry;
				FullNameEntries[1] = fullNameEntry;
				m_Name = partialNameEntry.Name;
			}

			public AmbiguousNameEntry(AmbiguousNameEntry ambiguousNameEntry, FullNameEntry fullNameEntry)
				: base(ambiguousNameEntry.Name) {
				// The newest full entry goes first, followed by the previous ones in their order.
				// After installing "A.X", "B.X" and "C.X" the entry for "X" lists C, A, B.
				FullNameEntries = new FullNameEntry[ambiguousNameEntry.FullNameEntries.Length + 1];
				FullNameEntries[0] = fullNameEntry;
				ambiguousNameEntry.FullNameEntries.CopyTo(FullNameEntries, 1);
				m_Name = ambiguousNameEntry.Name;
			}

			void ThrowNotUnique() {
				throw new System.InvalidOperationException(InterfacesStringRes.sNameNotUnique(m_Name));
			}

			public override string FullName {
				get {
					// No single full name exists, so this throws InvalidOperationException; the
					// return only satisfies the getter's signature.
					ThrowNotUnique();
					return string.Empty;
				}
			}

			public override string[] FullNames {
				get {
					// Names are filled in the same order as FullNameEntries.
					var names = new string[FullNameEntries.Length];
					var i = FullNameEntries.Length;
					while(i-- > 0)
						names[i] = FullNameEntries[i].FullName;
					return names;
				}
			}

			public override IModelElement ModelElement {
				get {
					// Like FullName, a single element cannot be chosen, so this always throws; use
					// ModelElements for the candidates.
					ThrowNotUnique();
					return null;
				}
			}

			public override IModelElement[] ModelElements {
				get {
					var modelElements = new IModelElement[FullNameEntries.Length];
					var i = FullNameEntries.Length;
					while(i-- > 0)
						modelElements[i] = FullNameEntries[i].ModelElement;
					return modelElements;
				}
			}

			public override bool IsFullName {
				get { return false; }
			}

			public override bool IsAmbiguous {
				get { return true; }
			}
		}
	}
}
