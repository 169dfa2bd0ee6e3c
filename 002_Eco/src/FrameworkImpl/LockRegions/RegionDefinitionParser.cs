/*
 * Turns textual lock-region definitions into a linked graph of named regions, one concrete region
 * per root class, member inclusions and subregion links, all checked against an ECO type system.
 * RegionParser.Parse splits the input into single definitions and parses each with a 1-based
 * cursor over m_Expression. It then copies definitions down to subclasses, adds default regions
 * and reports references to regions that were never defined. Syntax errors are recorded and
 * thrown, which abandons only the current definition; semantic errors are just recorded. The graph
 * classes register themselves in their constructors, so creating an inclusion, reference or region
 * is enough to enter it in each list and index that holds it.
 */
namespace Eco.FrameworkImpl.LockRegions
{
	using System;
	using System.Text;
	using System.Collections.Generic;
	using Eco.UmlRt;
	using Eco.FrameworkImpl.LockRegions.Units;
	using System.Diagnostics;
	#region persistence
	#endregion region persistence
	// base class declare
	/// <summary>
	/// Class <code>Eco.FrameworkImpl.LockRegions.RegionParser</code> parses region definition strings
	/// into <see cref="Eco.FrameworkImpl.LockRegions.RegionParser.RegionDefinitions"/>.
	/// </summary>
	public class RegionParser
	{
	#region Enumeration RegionDefinitionSymbolType
	/// <summary>
	/// <code>RegionDefinitionSymbolType</code> enumeration defines <code>ClassName = 0</code>.
	/// </summary>
	private enum RegionDefinitionSymbolType
	{
		/// <summary>
		/// Only selects the wording of GetSymbol's "... name expected" error.
		/// </summary>
		ClassName = 0,
		MemberName = 1,
		RegionName = 2
	}
	#pragma warning restore 0612
	// end RegionDefinitionSymbolType
	#endregion
	#region Enumeration RegionParserErrorType
	#pragma warning disable 0612
	/// <summary>
	/// <code>RegionParserErrorType</code> enumeration defines <code>Syntax = 0</code>.
	/// </summary>
	private enum RegionParserErrorType
	{
		/// <summary>
		/// Syntax errors make AddError throw and end the current definition; Semantics errors are
		/// only recorded and parsing goes on.
		/// </summary>
		Syntax = 0,
		Semantics = 1
	}
	#pragma warning restore 0612
	// end RegionParserErrorType
	#endregion
	#region Constants
	#endregion Constants
	#region Properties
	private bool EOS
	{
		get {
			// m_Position is 1-based, so the cursor is past the end once it exceeds Length; e.g.
			// for "A[B]" (length 4), position 5 is EOS.
			return m_Position>m_Expression.Length;
		}
	}
	private char NextToken
	{
		get {
			// Character under the cursor, converted from the 1-based position; only meaningful
			// while EOS is false.
			return m_Expression[m_Position-1];
		}
	}
	public TBoldRegionDefinitions RegionDefinitions
	{
		get {
			return m_RegionDefinitions;
		}
	}
	public IList<string> Errors {
		get {
			// Holds the errors of the last Parse call in the order found, each formatted by
			// AddError; each Parse replaces the list.
			return m_Errors;
		}
	}
	#endregion Properties
	/// <summary>
	/// Declare Fields
	/// </summary>
	private string m_Expression = string.Empty;
	/// <summary>
	/// 1-based cursor into m_Expression; Parse resets it to 1 for each definition.
	/// </summary>
	private int m_Position = 0;
	private TBoldRegionDefinitions m_RegionDefinitions = null;
	/// <summary>
	/// Supplies class lookup by name, the class list and the default-region flags.
	/// </summary>
	private IEcoTypeSystem m_SystemTypeInfo = null;
	private List<string> m_Errors = null;
	/// <summary>
	/// Used for storing the position of the last parsed symbol, so that error
	/// messages may indicate the position of the error in the region definition.
	/// </summary>
	private int m_LastSymbolPosition = 0;
	public RegionParser(IEcoTypeSystem systemTypeInfo)
	{
		m_SystemTypeInfo = systemTypeInfo;
	}
	/// <summary>
	/// Consumes the exact text s one character at a time, then skips blanks. At the first mismatch
	/// or end of text AddError throws a syntax error, so the loop never continues past a failure;
	/// the reported position is where s should have started.
	/// </summary>
	private void Eat(string s)
	{
		int iString = m_Position;
		for (int j = 1; (j<=s.Length); j = (j+1))
		{
			if ((EOS || (NextToken!=s[j-1])))
			{
				AddError(iString, "Expected '{0}'", new object[]{s}, RegionParserErrorType.Syntax);
			}
			else
			{
				m_Position = (m_Position+1);
			}
		}
		Skip();
	}
	private void GenerateDefaultRegions()
	{
		// Called after the expansion of the definitions, in order to correctly
		// generate the "empty" region relations.
		if (m_SystemTypeInfo.GenerateDefaultRegions)
		{
			// These literals equal BOLDDEFAULTREGIONNAME and BOLDDEFAULTEMPTYREGIONNAME; a core of
			// that name already written in the text is reused, not replaced.
			TBoldRegionCoreDefinition DefaultRoot = RegionDefinitions.EnsuredCoreDefinition("Default");
			TBoldRegionCoreDefinition DefaultEmptyRoot = RegionDefinitions.EnsuredCoreDefinition("Exist");
			for (int i = 0; (i<m_SystemTypeInfo.AllClasses.Count); i = (i+1))
			{
				// For each class, create two default regions, one for persistence
				// and one for the class element inclusions. Then find all the
				// roles and attributes and navigabilities there are.
				IClass C = m_SystemTypeInfo.AllClasses[i];
				bool Existed = false;
				// Every class gets an empty Exist region, even those with GenerateDefaultRegion
				// off, so the Exist core has concrete regions and the references to it made below
				// are not reported by CheckRegionReferences.
				DefaultEmptyRoot.EnsuredConcreteDefinition(C, out Existed);
				if (C.GenerateDefaultRegion)
				{
					TBoldConcreteRegionDefinition Region = DefaultRoot.EnsuredConcreteDefinition(C, out Existed);
					// A Default region that already existed, whether written in the text or copied
					// down by ExpandDefinitions, is left untouched; only new ones are filled with
					// the class's attributes and roles.
					if (!Existed)
					{
						for (int j = 0; (j<C.AllStructuralFeatures.Count); j = (j+1))
						{
							// For all structural features, find attributes for element inclusion
							// The others are handled later.
							IStructuralFeature F = C.AllStructuralFeatures[j];
							if ((F.FeatureType==FeatureType.Attribute))
							{
								new TBoldRegionElementInclusion(Region, F);
							}
							else
							{
								// Any feature that is not an attribute is handled as an
								// association end; derived roles get neither an inclusion nor a
								// subregion link.
								IAssociationEnd AEnd = (F as IAssociationEnd);
								if (!AEnd.IsDerived)
								{
									// If a role, find the kind of default region.
									switch (AEnd.DefaultRegionMode)
									{
										case AssociationEndDefaultRegionMode.None:
										{
											// Add the setting an empty-region if this association end has been set.
											new TBoldRegionElementInclusion(Region, F);
											// Links the role to the target's empty Exist region as
											// a dependent reference.
											new TBoldSubregionReference(Region, DefaultEmptyRoot, AEnd, true);
											break;
										}
										case AssociationEndDefaultRegionMode.Cascade:
										{
											// Add the navigation in the same region if this association end has been set.
											new TBoldRegionElementInclusion(Region, F);
											// Cascade: the target's own Default region becomes a
											// dependent subregion of this one.
											new TBoldSubregionReference(Region, DefaultRoot, AEnd, true);
											break;
										}
										case AssociationEndDefaultRegionMode.IndependentCascade:
										{
											// Add the navigation in another region if this association end has been set.
											new TBoldRegionElementInclusion(Region, F);
											// Find the subregion reference and the referenced region
											TBoldRegionCoreDefinition SubRegionCore = RegionDefinitions.EnsuredCoreDefinition(BoldRegionDefinitionParser.BOLDINDEPENDENTCASCADECOREREGIONPREFIX+AEnd.Name);
											TBoldConcreteRegionDefinition SubRegion = SubRegionCore.EnsuredConcreteDefinition(C, out Existed);
											// This overwrites Existed, which the enclosing check
											// has already read.
											if (!Existed)
											{
												new TBoldRegionElementInclusion(SubRegion, F);
												new TBoldSubregionReference(SubRegion, DefaultRoot, AEnd, true);
											}
											break;
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Reads an identifier: a letter or underscore, then letters, digits or underscores (ASCII
	/// only), and skips trailing blanks. m_LastSymbolPosition keeps the start so semantic errors
	/// can point at the name; e.g. on "Order [Customer]" it returns "Order", records 1 and leaves
	/// the cursor on '[' at 7.
	/// </summary>
	private string GetSymbol(RegionDefinitionSymbolType Symboltype)
	{
		m_LastSymbolPosition = m_Position;
		if ((EOS || (!BoldRegionDefinitionParser.CharIsAlfaChar(NextToken) && (NextToken!='_'))))
		{
			// Each branch throws through AddError, so the code after the switch runs only when the
			// first character is valid.
			switch (Symboltype)
			{
				case RegionDefinitionSymbolType.ClassName:
				{
					AddError(m_Position, "Class name expected", new object[0], RegionParserErrorType.Syntax);
					break;
				}
				case RegionDefinitionSymbolType.MemberName:
				{
					AddError(m_Position, "Member name expected", new object[0], RegionParserErrorType.Syntax);
					break;
				}
				case RegionDefinitionSymbolType.RegionName:
				{
					AddError(m_Position, "Region name expected", new object[0], RegionParserErrorType.Syntax);
					break;
				}
			}
		}
		StringBuilder s = new StringBuilder(NextToken.ToString());
		m_Position = (m_Position+1);
		while ((!EOS &&  ((BoldRegionDefinitionParser.CharIsAlfaChar(NextToken) ||  (BoldRegionDefinitionParser.CharIsDigit(NextToken) ||  (NextToken=='_'))))))
		{
			s.Append(NextToken);
			m_Position = (m_Position+1);
		}
		Skip();
		return s.ToString();
	}
	/// <summary>
	/// Returns true only when no error of either kind was recorded. Each piece from the splitter is
	/// parsed on its own; a syntax error drops the rest of that piece, but objects it already
	/// created stay in the graph.
	/// </summary>
	public bool Parse(string RegionDefinitionListAsString)
	{
		// The RegionDefinitionListAsString is actually a comma-separated list
		// with region definitions, therefore we use the split method from Eco.Support
		// library.
		IList<string> DefinitionList = Eco.Support.CommaTextSupport.CommaTextToStringCollection(RegionDefinitionListAsString);
		// Reset the local variables, if multiple string splits will be called
		// with same instance of RegionParser
		this.m_RegionDefinitions = new TBoldRegionDefinitions();
		this.m_Errors = new List<string>();
		for (int i = 0; (i<DefinitionList.Count); i = (i+1))
		{
			m_Expression = DefinitionList[i];
			m_Position = 1;
			Skip();
			try
			{
				ParseCurrentExpression();
			}
			catch (Exception E)
			{
				// Only syntax errors are swallowed, since AddError has already logged them; any
				// other exception leaves Parse.
				if ((E is RegionExpressionSyntaxErrorException ))
				{
					// Ignore this exception, sorry..
				}
				else
					throw;
			}
		}
		// Order matters: expansion runs first, so a class that received a copied Default region is
		// not filled again by the defaults (its lookup reports Existed), and reference checking
		// runs last so links created by the defaults are checked too.
		RegionDefinitions.ExpandDefinitions();
		GenerateDefaultRegions();
		CheckRegionReferences();
		return (m_Errors.Count==0);
	}
	private void ParseMembers(TBoldConcreteRegionDefinition ConcreteRegionDefinition)
	{
		// Reads member names until the end or the '|' that starts subregions. Commas are optional
		// separators because TryToEat does not fail; e.g. "Name, Foo" on a class without Foo
		// records "Foo is not a member of ..." and goes on.
		while ((!EOS && (NextToken!='|')))
		{
			string MemberName = GetSymbol(RegionDefinitionSymbolType.MemberName);
			IStructuralFeature fMember = ConcreteRegionDefinition.RootClass.AllStructuralFeatures.GetItemByName(MemberName);
			if ((fMember!=null))
			{
				new TBoldRegionElementInclusion(ConcreteRegionDefinition, fMember);
			}
			else
			{
				AddError(m_LastSymbolPosition, "{0} is not a member of {1}", new object[]{MemberName, ConcreteRegionDefinition.RootClass.Name}, RegionParserErrorType.Semantics);
			}
			TryToEat(",");
		}
	}
	private void ParseSubregions(TBoldConcreteRegionDefinition ConcreteRegionDefinition)
	{
		// Each entry is Region[role] with an optional trailing '-' that makes the link
		// independent; e.g. "Lines[Items]-" links role Items to core Lines with IsDependent false.
		while (!EOS)
		{
			string RegionName = GetSymbol(RegionDefinitionSymbolType.RegionName);
			Eat("[");
			string MemberName = GetSymbol(RegionDefinitionSymbolType.MemberName);
			Eat("]");
			bool IsDependent = !TryToEat("-");
			IStructuralFeature fMember = ConcreteRegionDefinition.RootClass.AllStructuralFeatures.GetItemByName(MemberName);
			if ((fMember==null))
			{
				AddError(m_LastSymbolPosition, "{0} is not a member of {1}", new object[]{MemberName, ConcreteRegionDefinition.RootClass.Name}, RegionParserErrorType.Semantics);
			}
			else
			{
				// Only association ends can be navigated; a valid role is also included as an
				// element of this region.
				if ((fMember.FeatureType!=FeatureType.AssociationEnd))
				{
					AddError(m_LastSymbolPosition, "Member {0}.{1} is not a role, unable to navigate", new string[]{ConcreteRegionDefinition.RootClass.Name, MemberName}, RegionParserErrorType.Semantics);
				}
				else
				{
					// The named core is created if missing, so a name never defined elsewhere
					// surfaces later through CheckRegionReferences.
					TBoldRegionCoreDefinition CoreDefinition = RegionDefinitions.EnsuredCoreDefinition(RegionName);
					new TBoldSubregionReference(ConcreteRegionDefinition, CoreDefinition, (fMember as IAssociationEnd), IsDependent);
					new TBoldRegionElementInclusion(ConcreteRegionDefinition, fMember);
				}
			}
			TryToEat(",");
		}
	}
	private void ParseMembersAndSubregions(TBoldRegionCoreDefinition CoreDefinition, IClass ClassTypeInfo)
	{
		bool Existed;
		TBoldConcreteRegionDefinition ConcreteRegionDefinition = CoreDefinition.EnsuredConcreteDefinition(ClassTypeInfo, out Existed);
		// A second definition for the same region and root class is reported at position 1 and its
		// body is not parsed; the first definition stands unchanged.
		if (Existed)
		{
			// Exits already -> error!
			AddError(1, "Multiple definitions of {0}[{1}]", new object[]{CoreDefinition.Name, ClassTypeInfo.Name}, RegionParserErrorType.Semantics);
		}
		else
		{
			// Eat the members
			ParseMembers(ConcreteRegionDefinition);
			// Eat the subregion references
			if (TryToEat("|"))
			{
				ParseSubregions(ConcreteRegionDefinition);
			}
		}
	}
	protected void Skip()
	{
		// Only spaces and tabs count as blanks.
		while ((!EOS && ((NextToken==' ') || (NextToken=='\t'))))
		{
			m_Position = (m_Position+1);
		}
	}
	/// <summary>
	/// Like Eat but never errors: compares s with the text at the cursor without moving, and only
	/// on a full match advances past it and skips blanks. m_Position+i-2 is the 0-based index of
	/// the i-th character; e.g. cursor 3 and s "|" compares m_Expression[2].
	/// </summary>
	protected bool TryToEat(string s)
	{
		for (int i = 1; (i<=s.Length); i = (i+1))
		{
			if (((m_Position+i-1>m_Expression.Length) || (m_Expression[m_Position+i-2]!=s[i-1])))
			{
				return false;
			}
		}
		m_Position = (m_Position+s.Length);
		Skip();
		return true;
	}
	/// <summary>
	/// Parses "Region[Class]:" and then the body.
	/// </summary>
	private void ParseCurrentExpression()
	{
		string RegionName = GetSymbol(RegionDefinitionSymbolType.RegionName);
		// The core is ensured before the class is looked up, so an unknown class still leaves an
		// empty core behind.
		TBoldRegionCoreDefinition CoreDefinition = RegionDefinitions.EnsuredCoreDefinition(RegionName);
		Eat("[");
		string ClassName = GetSymbol(RegionDefinitionSymbolType.ClassName);
		Eat("]");
		Eat(":");
		IClass ClassTypeInfo = m_SystemTypeInfo.AllClasses.GetItemByName(ClassName);
		if ((ClassTypeInfo!=null))
		{
			ParseMembersAndSubregions(CoreDefinition, ClassTypeInfo);
		}
		else
		{
			AddError(m_LastSymbolPosition, "Unknown class name: '{0}'", new string[]{ClassName}, RegionParserErrorType.Semantics);
		}
	}
	/// <summary>
	/// A pos of -1 omits the location prefix; otherwise the text starts with the quoted definition
	/// and 1-based position, e.g. "\"A[X]:\" (3): Unknown class name: 'X'".
	/// </summary>
	private void AddError(int pos, string msg, object[] args, RegionParserErrorType ErrorType)
	{
		string Location = "";
		if ((pos!= (-1)))
		{
			Location = string.Format("\"{0}\" ({1}): ", m_Expression, pos);
		}
		Location = (Location+string.Format(msg, args));
		// The message is stored before the throw, so syntax errors still appear in Errors even
		// though Parse catches the exception.
		m_Errors.Add(Location);
		if ((ErrorType==RegionParserErrorType.Syntax))
		{
			throw new RegionExpressionSyntaxErrorException(Location);
		}
	}
	/// <summary>
	/// A core counts as undefined when it has no concrete region. One error is added per reference
	/// to it, naming the referring region, its root class and the role; unreferenced empty cores,
	/// e.g. from an unknown class name, are not reported.
	/// </summary>
	private void CheckRegionReferences()
	{
		// Make sure each region reference refers to an actual region
		for (int i = 0; (i<m_RegionDefinitions.CoreDefinitions.Count); i = (i+1))
		{
			TBoldRegionCoreDefinition CoreDef = m_RegionDefinitions.CoreDefinitions[i];
			if ((CoreDef.ConcreteDefinitions.Count==0))
			{
				for (int j = 0; (j<CoreDef.UsedBy.Count); j = (j+1))
				{
					AddError((-1), "Referenced region ({0}) not defined. Used by {1}[{2}], role {3}", new object[]{CoreDef.Name, CoreDef.UsedBy[j].ParentRegion.CoreDefinition.Name, CoreDef.UsedBy[j].ParentRegion.RootClass.Name, CoreDef.UsedBy[j].SubregionRootNavigation.Name
					}, RegionParserErrorType.Semantics);
				}
			}
		}
	}
	}
	// end RegionParser
	#region Class RegionExpressionSyntaxErrorException
	public class RegionExpressionSyntaxErrorException : Exception
	{
		/// <summary>
		/// Carries the already formatted error text; Parse catches it to move on to the next
		/// definition.
		/// </summary>
		public RegionExpressionSyntaxErrorException(string s)
		 : base(s)
		{
		}
		// end RegionExpressionSyntaxErrorException
	}
	#endregion
}
namespace Eco.FrameworkImpl.LockRegions.Units
{
	using System;
	using Eco.FrameworkImpl.LockRegions;
	#region persistence
	#endregion region persistence
	// base class declare
	/// <summary>
	/// Class <code>Eco.FrameworkImpl.LockRegions.Units.BoldRegionDefinitionParser</code> stores constants and utility functions.
	/// </summary>
	public class BoldRegionDefinitionParser
	{
		#region Constants
		/// <summary> char SPACE </summary>
		public const char SPACE = ' ';
		/// <summary> char TAB </summary>
		public const char TAB = '\t';
		/// <summary> string constant BOLDDEFAULTREGIONNAME </summary>
		public const string BOLDDEFAULTREGIONNAME = "Default";
		/// <summary> string constant BOLDDEFAULTEMPTYREGIONNAME </summary>
		public const string BOLDDEFAULTEMPTYREGIONNAME = "Exist";
		/// <summary> string constant BOLDINDEPENDENTCASCADECOREREGIONPREFIX </summary>
		public const string BOLDINDEPENDENTCASCADECOREREGIONPREFIX = "IC_";
		#endregion Constants
		public static bool CharIsDigit(char ch)
		{
			bool Result = ((ch>='0') && (ch<='9'));
			return Result;
		}
		// end CharIsDigit
		public static bool CharIsAlfaChar(char ch)
		{
			// Only ASCII letters pass, so names with accented letters fail in GetSymbol.
			bool Result = (((ch>='A') && (ch<='Z')) || ((ch>='a') && (ch<='z')));
			return Result;
		}
		// end CharIsAlfaChar
	}
	// end BoldRegionDefinitionParser
}
namespace Eco.FrameworkImpl.LockRegions
{
	using System;
	using Eco.UmlRt;
	using System.Collections.Generic;
	using System.Diagnostics;
	#region persistence
	#endregion region persistence
	// holder class
	/// <summary>
	/// Class <code>Eco.FrameworkImpl.LockRegions.TBoldRegionDefinitions</code> holds all region definitions and their lookup tables.
	/// </summary>
	public class TBoldRegionDefinitions
	{
		/// <summary>
		/// The three nested list types form a jagged table: class InternalIndex, then member index,
		/// then the inclusions of that member.
		/// </summary>
		public class MemberListItemType: List<TBoldRegionElementInclusion>
		{
			// end MemberListItemType
		}
		public class MemberListType: List<MemberListItemType>
		{
			// end MemberListType
		}
		public class ClassListType: List<MemberListType>
		{
			// end ClassListType
		}
		/// <summary>
		/// Grows the table on demand, padding with nulls and creating empty rows and cells, so it
		/// never returns null and even a pure lookup allocates. E.g. class index 2, member index 5
		/// on an empty table gives fClassList 3 entries, that row 6, and a new cell at [2][5].
		/// </summary>
		public List<TBoldRegionElementInclusion> RegionInclusionsByMember(IStructuralFeature Member)
		{
			int IClassIndex = (Member.Owner as IClass).InternalIndex;
			int MemberIndex = Member.IndexInAllStructuralFeatures;
			while (fClassList.Count<=IClassIndex)
			{
				fClassList.Add(null);
			}

			if ((fClassList[IClassIndex] == null))
			{
				fClassList[IClassIndex] = new MemberListType();
			}

			MemberListType Row = fClassList[IClassIndex];
			while (Row.Count<=MemberIndex)
			{
				Row.Add(null);
			}

			if ((Row[MemberIndex] == null))
			{
				Row[MemberIndex] = new MemberListItemType();
			}

			return Row[MemberIndex];
		}
        /// <summary>
        /// Same lazy growth keyed by class InternalIndex; each entry holds the concrete regions of
        /// all cores for that root class.
        /// </summary>
        public ConcreteRegionDefinitionList ConcreteRegionDefinitionsByRootClass(IClass TheClass)
		{
			int ConcreteRegionIndex = TheClass.InternalIndex;
			while (this.fConcreteRegions.Count<=ConcreteRegionIndex)
			{
				fConcreteRegions.Add(null);
			}

			if ((fConcreteRegions[ConcreteRegionIndex] == null))
			{
				fConcreteRegions[ConcreteRegionIndex] = new ConcreteRegionDefinitionList();
			}

			return fConcreteRegions[ConcreteRegionIndex];
		}
		/// <summary>
		/// Linear, case-sensitive name search; the loop does not stop at a match, so with duplicate
		/// names the last one wins; null if none.
		/// </summary>
		public TBoldRegionCoreDefinition CoreDefinition(string Name)
		{
			TBoldRegionCoreDefinition Result = null;
			for (int i = 0; (i<fCoreDefinitions.Count); i = (i+1))
			{
				if ((CoreDefinitions[i].Name==Name))
				{
					Result = CoreDefinitions[i];
				}
			}
			return Result;
		}
		public List<TBoldRegionCoreDefinition> CoreDefinitions
		{
			get {
				return fCoreDefinitions;
			}
		}
		/// <summary>
		/// Called from the constructors below so each new object enters the indexes.
		/// </summary>
		internal void AddConcreteRegionDefinition(TBoldConcreteRegionDefinition Item)
		{
			ConcreteRegionDefinitionsByRootClass(Item.RootClass).Add(Item);
		}
		internal void AddCoreDefinition(TBoldRegionCoreDefinition Item)
		{
			fCoreDefinitions.Add(Item);
		}
		internal void AddRegionElementInclusion(TBoldRegionElementInclusion Item)
		{
			RegionInclusionsByMember(Item.Member).Add(Item);
		}
		/// <summary>
		/// Declare Fields
		/// </summary>
		private ClassListType fClassList = null;
		private List<ConcreteRegionDefinitionList> fConcreteRegions = null;
		private List<TBoldRegionCoreDefinition> fCoreDefinitions = null;
		public TBoldRegionDefinitions()
		{
			fClassList = new ClassListType();
			fConcreteRegions = new List<ConcreteRegionDefinitionList>();
			fCoreDefinitions = new List<TBoldRegionCoreDefinition>();
		}
		/// <summary>
		/// The core constructor adds itself to this owner, so later lookups find it.
		/// </summary>
		public TBoldRegionCoreDefinition EnsuredCoreDefinition(string Name)
		{
			TBoldRegionCoreDefinition Result = this.CoreDefinition(Name);
			if ((Result==null))
			{
				Result = new TBoldRegionCoreDefinition(this, Name);
			}
			return Result;
		}
		public void ExpandDefinitions()
		{
			for (int i = 0; (i<fCoreDefinitions.Count); i = (i+1))
			{
				// Each core expands on its own.
				CoreDefinitions[i].ExpandDefinitions();
			}
		}
	}
	// holder class
	/// <summary>
	/// Class <code>Eco.FrameworkImpl.LockRegions.TBoldRegionCoreDefinition</code> is a named region with its concrete definitions per root class.
	/// </summary>
	public class TBoldRegionCoreDefinition
	{
		public string Name
		{
			get {
				return fName;
			}
		}
		public TBoldRegionDefinitions Owner
		{
			get {
				return fOwner;
			}
		}
		public ConcreteRegionDefinitionList ConcreteDefinitions
		{
			get {
				return fConcreteDefinitions;
			}
		}
		public List<TBoldSubregionReference> UsedBy
		{
			get {
				return fUsedBy;
			}
		}
		/// <summary>
		/// Declare Fields
		/// </summary>
		private string fName = string.Empty;
		private TBoldRegionDefinitions fOwner = null;
		private List<TBoldSubregionReference> fUsedBy = null;
		private ConcreteRegionDefinitionList fConcreteDefinitions = null;
		public TBoldRegionCoreDefinition(TBoldRegionDefinitions Owner, string Name)
		{
			fConcreteDefinitions = new ConcreteRegionDefinitionList();
			fUsedBy = new List<TBoldSubregionReference>();
			fOwner = Owner;
			fName = Name;
			// Registration happens here, so constructing a core is enough to add it to the owner.
			fOwner.AddCoreDefinition(this);
		}
		public TBoldConcreteRegionDefinition EnsuredConcreteDefinition(IClass Root, out bool Existed)
		{
			// Matches only the exact root class; a newly created concrete region registers itself
			// in this core.
			TBoldConcreteRegionDefinition Result = ConcreteDefinitions.FindByRootClass(Root);
			Existed = (Result!=null);
			if ((Existed == false))
			{
				Result = new TBoldConcreteRegionDefinition(this, Root);
			}
			return Result;
		}
		/// <summary>
		/// Copies definitions down: for each class whose direct superclass has a region in this
		/// core, ensures one for the class and copies the superclass's elements and links into it,
		/// even if the class already had its own. Several levels are covered only in AllClasses
		/// order: a grandchild gets copies only if its parent's region exists when the grandchild
		/// is reached.
		/// </summary>
		internal void ExpandDefinitions()
		{
			if ((fConcreteDefinitions.Count>0))
			{
				// The type system comes from an existing root class; the Count check skips empty
				// cores.
				IEcoTypeSystem ti = ConcreteDefinitions[0].RootClass.TypeSystem;
				for (int i = 0; (i<ti.AllClasses.Count); i = (i+1))
				{
					IClass C = ti.AllClasses[i];
					TBoldConcreteRegionDefinition SuperDef = ConcreteDefinitions.FindByRootClass(C.SuperClass);
					if ((SuperDef!=null))
					{
						bool Existed;
						TBoldConcreteRegionDefinition Result = EnsuredConcreteDefinition(C, out Existed);
						Result.CopyFromDefinition(SuperDef);
					}
				}
			}
		}
	}
	// holder class
	/// <summary>
	/// Class <code>Eco.FrameworkImpl.LockRegions.TBoldConcreteRegionDefinition</code> is a region definition for one root class.
	/// </summary>
	public class TBoldConcreteRegionDefinition
	{
		public TBoldRegionCoreDefinition CoreDefinition
		{
			get {
				return fCoreDefinition;
			}
		}
		public IClass RootClass
		{
			get {
				return fRootClass;
			}
		}
		public List<TBoldRegionElementInclusion> Elements
		{
			get {
				return fElements;
			}
		}
		public ICollection<TBoldSubregionReference> Subregions
		{
			get {
				return fSubregions;
			}
		}
		public List<TBoldSubregionReference> ParentRegions
		{
			get {
				return fParentRegions;
			}
		}
		internal void CopyFromDefinition(TBoldConcreteRegionDefinition SuperDef)
		{
			// Each Clone builds a new object bound to this region, which registers itself here and
			// in the owner indexes.
			for (int i = 0; (i<SuperDef.Elements.Count); i = (i+1))
			{
				SuperDef.Elements[i].Clone(this);
			}
			foreach (TBoldSubregionReference Item in SuperDef.Subregions)
			{
				Item.Clone(this);
			}
		}
		/// <summary>
		/// Declare Fields
		/// </summary>
		private List<TBoldRegionElementInclusion> fElements = null;
		private List<TBoldSubregionReference> fSubregions = null;
		private IClass fRootClass = null;
		private TBoldRegionCoreDefinition fCoreDefinition = null;
		private List<TBoldSubregionReference> fParentRegions = null;
		/// <summary>
		/// Registers in the core and the owner index, then adopts references already made to this
		/// core whose navigation's opposite end class this root IsA. The reference constructor does
		/// the mirror step, so ParentRegions is complete whichever object is created first.
		/// </summary>
		public TBoldConcreteRegionDefinition(TBoldRegionCoreDefinition CoreDefinition, IClass Root)
		{
			fElements = new List<TBoldRegionElementInclusion>();
			fSubregions = new List<TBoldSubregionReference>();
			fCoreDefinition = CoreDefinition;
			fParentRegions = new List<TBoldSubregionReference>();
			fRootClass = Root;
			CoreDefinition.ConcreteDefinitions.Add(this);
			CoreDefinition.Owner.AddConcreteRegionDefinition(this);
			for (int i = 0; (i<CoreDefinition.UsedBy.Count); i = (i+1))
			{
				if (Root.IsA(CoreDefinition.UsedBy[i].SubregionRootNavigation.OppositeEnd.Class_))
				{
					fParentRegions.Add(CoreDefinition.UsedBy[i]);
				}
			}
		}
		public override string ToString()
		{
			// Gives "RootClass:Region", e.g. "Order:Default".
			string Result = this.RootClass.Name+':'+this.CoreDefinition.Name;
			return Result;
		}
	}
	// holder class
	/// <summary>
	/// Class <code>Eco.FrameworkImpl.LockRegions.TBoldSubregionReference</code> links a region to a subregion through a navigation.
	/// </summary>
	public class TBoldSubregionReference
	{
		public TBoldConcreteRegionDefinition ParentRegion
		{
			get {
				return fParentRegion;
			}
		}
		public IAssociationEnd SubregionRootNavigation
		{
			get {
				return fSubregionRootNavigation;
			}
		}
		public TBoldRegionCoreDefinition SubregionCoreDefinition
		{
			get {
				return fSubregionCoreDefinition;
			}
		}
		public bool IsDependent
		{
			get {
				return fIsDependent;
			}
		}
		internal void Clone(TBoldConcreteRegionDefinition NewOwner)
		{
			// Copies target core, role and dependency flag onto NewOwner; the constructor does the
			// registering.
			new TBoldSubregionReference(NewOwner, this.SubregionCoreDefinition, this.SubregionRootNavigation, this.IsDependent);
		}
		/// <summary>
		/// Declare Fields
		/// </summary>
		private IAssociationEnd fSubregionRootNavigation = null;
		private TBoldRegionCoreDefinition fSubregionCoreDefinition = null;
		private TBoldConcreteRegionDefinition fParentRegion = null;
		private bool fIsDependent = false;
		/// <summary>
		/// Adds itself to the parent's Subregions and the target core's UsedBy, then to
		/// ParentRegions of each existing concrete region of that core whose root class IsA the
		/// navigation's opposite end class.
		/// </summary>
		public TBoldSubregionReference(TBoldConcreteRegionDefinition ParentRegion, TBoldRegionCoreDefinition SubregionCoreDefinition, IAssociationEnd Navigation, bool IsDependent)
		{
			// Debug.Assert is only checked in debug builds.
			Debug.Assert(Navigation!=null, "Tried to create a SubRegionReference without a RoleRTInfo");
			fParentRegion = ParentRegion;
			fSubregionCoreDefinition = SubregionCoreDefinition;
			fIsDependent = IsDependent;
			fSubregionRootNavigation = Navigation;
			ParentRegion.Subregions.Add(this);
			SubregionCoreDefinition.UsedBy.Add(this);
			for (int i = 0; (i<SubregionCoreDefinition.ConcreteDefinitions.Count); i = (i+1))
			{
				if (SubregionCoreDefinition.ConcreteDefinitions[i].RootClass.IsA(Navigation.OppositeEnd.Class_))
				{
					SubregionCoreDefinition.ConcreteDefinitions[i].ParentRegions.Add(this);
				}
			}
		}
	}
	// holder class
	/// <summary>
	/// Class <code>Eco.FrameworkImpl.LockRegions.TBoldRegionElementInclusion</code> includes a member in a region.
	/// </summary>
	public class TBoldRegionElementInclusion
	{
		public TBoldConcreteRegionDefinition Region
		{
			get {
				return fRegion;
			}
		}
		public IStructuralFeature Member
		{
			get {
				return fMember;
			}
		}
		internal void Clone(TBoldConcreteRegionDefinition NewOwner)
		{
			new TBoldRegionElementInclusion(NewOwner, this.Member);
		}
		/// <summary>
		/// Declare Fields
		/// </summary>
		private IStructuralFeature fMember = null;
		private TBoldConcreteRegionDefinition fRegion = null;
		/// <summary>
		/// Adds itself to the region's Elements and to the owner's per-member index; each call adds
		/// a new entry without looking for one already there.
		/// </summary>
		public TBoldRegionElementInclusion(TBoldConcreteRegionDefinition Region, IStructuralFeature Member)
		{
			fRegion = Region;
			fMember = Member;
			Region.Elements.Add(this);
			Region.CoreDefinition.Owner.AddRegionElementInclusion(this);
		}
	}
	// holder class
	/// <summary>
	/// Class <code>Eco.FrameworkImpl.LockRegions.ConcreteRegionDefinitionList</code> is a list of concrete region definitions.
	/// </summary>
	public class ConcreteRegionDefinitionList: List<TBoldConcreteRegionDefinition>
	{
		/// <summary>
		/// Returns the first region whose root class IsSame the given class, so subclasses do not
		/// match; null if none.
		/// </summary>
		public TBoldConcreteRegionDefinition FindByRootClass(IClass RootClass)
		{
			TBoldConcreteRegionDefinition Result = null;
			foreach (TBoldConcreteRegionDefinition Item in this)
				if (Item.RootClass.IsSame(RootClass))
				{
					Result = Item;
					break;
				}
			return Result;
		}
		// end ConcreteRegionDefinitionList
	}
}
