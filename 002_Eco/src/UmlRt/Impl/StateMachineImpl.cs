/*
 * Builds the runtime model of a class's state machine and several supporting model types.
 * StateMachineImpl owns the regions, resolves triggers and state attributes by walking up the
 * superclass chain, and reports problems through the class's type system. TransitionImpl links
 * itself into its source, target and region as soon as it is constructed.
 * StdTypeConverterInstaller registers numeric and string/char converters with a type system. The
 * tagged-value collections, including one that layers overrides on shared defaults, store
 * tag/value pairs, and MultiplicityImpl parses and caches bound strings.
 * InitializePartialNameDictionaries must run before any name lookup on the state machine, and
 * Ecoify runs the post-ecoify sanity check only after every region is processed.
 */
using ii = Eco.Interfaces;
using sp = Eco.Services;
using System;
using System.Collections;
using System.Globalization;

using System.Collections.Generic;
using Eco.Interfaces;

namespace Eco.UmlRt.Impl
{
    /// <summary>
    /// Acts as its own region container, state machine and error logger. Every error it reports is
    /// prefixed with text naming m_Class and forwarded to that class's type system.
    /// </summary>
    public class StateMachineImpl : SimpleUmlRtElementWithSystem, IEcoRegionContainer, IEcoStateMachine, IErrorLogger
    {
        /// <summary>
        /// The owning class: the start of every trigger and state-attribute search and the name
        /// used in error messages.
        /// </summary>
        private readonly IClass m_Class;
        /// <summary>
        /// Region names are kept unique by AddRegion.
        /// </summary>
        private readonly RegionCollection m_Regions = new RegionCollection();

        /// <summary>
        /// Both dictionaries stay null until InitializePartialNameDictionaries runs, so calling a
        /// lookup method earlier throws NullReferenceException.
        /// </summary>
        private PartialNameDictionary m_VertexNameDictionary = null;
        private PartialNameDictionary m_RegionNameDictionary = null;

        /// <summary>
        /// Also caches null for names that failed to resolve, so a missing trigger is searched for
        /// and reported once per name only.
        /// </summary>
        private readonly Dictionary<string, ITrigger> m_TriggerByName = new Dictionary<string,ITrigger>();
        /// <summary>
        /// Filled only through AddUsedStateAttrbute, in first-added order and without duplicates.
        /// </summary>
        private AttributeCollection m_AllStateAttributes = new AttributeCollection();

        public StateMachineImpl(string name, IEcoTypeSystem ecoTypeSystem, IClass class_)
          : base(name, ecoTypeSystem)
        {
            m_Class = class_;
        }

        /// <summary>
        /// Every region is processed with this machine as container before the sanity check runs,
        /// so the check sees fully processed regions.
        /// </summary>
        public void Ecoify()
        {
            foreach (RegionImpl region in m_Regions)
            {
                region.Ecoify(this, null, null, region);
            }
            PostEcoifySanityCheck();
        }

        /// <summary>
        /// Searches m_Class and then its ancestors. A found attribute without the IsStateAttribute
        /// tagged value is reported but still returned. A missing attribute is reported only when
        /// Ensure is true, and null is returned. The method itself throws nothing for either case.
        /// </summary>
        public IAttribute GetStateAttribute(string Name, bool Ensure)
        {
            IAttribute res = GetStateAttribute(m_Class, Name, Ensure);
            if (res != null && !EcoTaggedValues.IsStateAttribute.GetValue(res.TaggedValues))
                InitializationError(false, InterfacesStringRes.sIsStateAttributeNotSet(Name, m_Class.Name));
            if (res == null && Ensure)
                InitializationError(false, InterfacesStringRes.sStateAttributeNotAnAttributeOnClass(Name, m_Class.Name));
            return res;
        }

        public IClass Class_
        {
            get { return m_Class; }
        }



        public string FullStatemachineName
        {
            get { return ""; }
        }

        public IRegionCollection Regions
        {
            get { return m_Regions; }
        }

        /// <summary>
        /// Joins prefix and message with ": ", unlike the three-argument overload, which
        /// concatenates them directly and passes args along.
        /// </summary>
        public void InitializationError(bool browsable, string message)
        {
            string error = string.Format(CultureInfo.InvariantCulture, InterfacesStringRes.sErrorInitializingStateMachine(m_Class.Name));
            (m_Class.TypeSystem as IErrorLogger).InitializationError(browsable, error + ": " + message);
        }

        /// <summary>
        /// Creates fresh dictionaries on each call, discarding earlier ones, and lets each region
        /// register its vertices and subregions into both.
        /// </summary>
        public void InitializePartialNameDictionaries()
        {
            m_VertexNameDictionary = new PartialNameDictionary();
            m_RegionNameDictionary = new PartialNameDictionary();
            foreach (RegionImpl region in m_Regions)
            {
                region.InitializePartialNameDictionary(m_VertexNameDictionary, m_RegionNameDictionary);
            }
        }

        /// <summary>
        /// The as cast yields null when the element found is not an IVertex.
        /// </summary>
        public IVertex GetVertexByFullName(string fullName)
        {
            return m_VertexNameDictionary.ElementByFullName(fullName) as IVertex;
        }

        public IVertex GetVertexByPartialName(string partialName)
        {
            return m_VertexNameDictionary.ElementByPartialName(partialName) as IVertex;
        }

        public IRegion GetRegionByPartialName(string partialName)
        {
            return m_RegionNameDictionary.ElementByPartialName(partialName) as IRegion;
        }

        public IRegion GetRegionByFullName(string fullName)
        {
            return m_RegionNameDictionary.ElementByFullName(fullName) as IRegion;
        }

        #region IEcoStatemachine Members

        public IEcoStateMachine EcoStateMachine
        {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// Walks recursively from c up the SuperClass chain. The first feature with this name that
        /// is a method becomes the trigger, while a non-method feature of that name is skipped and
        /// the search continues upward. Example: for "Go" on B, where B lacks it and its superclass
        /// A declares method Go, the call recurses to A and wraps A.Go. A method without IsTrigger
        /// is reported but still wrapped. leafClassName stays fixed so messages name the class
        /// where the search began.
        /// </summary>
        private ITrigger GetNewTrigger(string name, IClass c, string leafClassName)
        {
            if (c == null)
            {
                // Reached when the chain is exhausted, including when the machine's own class is
                // null.
                InitializationError(false, InterfacesStringRes.sTriggerIsNotAMethodOnClass(name, leafClassName));
                return null;
            }
            else
            {
                IFeature feature = c.Features.GetItemByName(name);
                if (feature != null && feature.FeatureType == FeatureType.Method)
                {
                    if (!(feature as IMethod).IsTrigger)
                        InitializationError(false, InterfacesStringRes.sIsTriggerNotSet(leafClassName, name));

                    return new MethodTriggerImpl(feature as Method);
                }
                else
                {
                    return GetNewTrigger(name, c.SuperClass, leafClassName);
                }
            }
        }

        /// <summary>
        /// Resolves a name once and caches the result; later calls return the same trigger object,
        /// or null.
        /// </summary>
        public ITrigger GetTriggerByName(string name)
        {
            ITrigger t;
            if (!m_TriggerByName.TryGetValue(name, out t))
            {
                t = GetNewTrigger(name, m_Class, m_Class.Name);
                m_TriggerByName[name] = t;
            }

            return t;
        }

        #region IStateMachine Members


        /// <summary>
        /// ensure is only passed down the recursion and never changes the result. The first
        /// attribute with this name from class_ upward wins; a method of the same name in a
        /// subclass does not hide it. class_ must not be null.
        /// </summary>
        public IAttribute GetStateAttribute(IClass class_, string name, bool ensure)
        {
            IFeature feature = class_.Features.GetItemByName(name);
            if (feature != null && feature.FeatureType == FeatureType.Attribute)
                return feature as IAttribute;
            else if (class_.SuperClass != null)
                return GetStateAttribute(class_.SuperClass, name, ensure);
            return null;
        }

        #endregion
        #region IStateMachine Members

        /// <summary>
        /// Same lookup as GetVertexByFullName, but yields null unless the element is a VertexImpl.
        /// </summary>
        public VertexImpl GetVertexImplByFullName(string fullName)
        {
            return m_VertexNameDictionary.ElementByFullName(fullName) as VertexImpl;
        }

        #endregion
        #region IErrorLogger Members

        public void InitializationError(bool browsable, string message, object[] args)
        {
            string error = string.Format(CultureInfo.InvariantCulture, InterfacesStringRes.sErrorInitializingStateMachine(m_Class.Name));
            (m_Class.TypeSystem as IErrorLogger).InitializationError(browsable, error + message, args);
        }
        #endregion

        /// <summary>
        /// Each region checks itself, and its transitions are given this machine so errors carry
        /// its prefix.
        /// </summary>
        public void PostEcoifySanityCheck()
        {
            foreach (RegionImpl region in m_Regions)
            {
                region.PostEcoifySanityCheck(this);
            }

        }

        public IAttributeCollection AllStateAttributes
        {
            get { return m_AllStateAttributes; }
        }

        /// <summary>
        /// Linear Contains check, so adding costs grow with the number of attributes already
        /// recorded.
        /// </summary>
        public void AddUsedStateAttrbute(IAttribute attribute)
        {
            if (!m_AllStateAttributes.Contains(attribute))
                m_AllStateAttributes.Add(attribute);
        }

        #region IEcoRegionContainer Members

        public IEcoRegionContainer EcoRegionContainer
        {
            get { return this; }
        }

        #endregion

        #region IEcoRegionContainer Members

        /// <summary>
        /// True when any top-level region's AllStates holds the state.
        /// </summary>
        public bool Contains(IState state)
        {
            foreach (IRegion region in Regions)
            {
                if (region.AllStates.Contains(state))
                    return true;
            }
            return false;
        }

        #endregion

        #region IEcoRegionContainer Members


        /// <summary>
        /// A region whose name is already taken is not added; the clash is reported, as browsable,
        /// through the logger the caller supplies rather than this machine's own.
        /// </summary>
        public void AddRegion(IRegion region, IErrorLogger errorLogger)
        {
            if (m_Regions.GetItemByName(region.Name) == null)
                m_Regions.Add(region);
            else
                errorLogger.InitializationError(true, InterfacesStringRes.sStatemachineMultipleRegionsSameName(Name, region.Name));
        }

        #endregion
    }


    /// <summary>
    /// Immutable pairing of a state attribute with the value it takes in one state representation.
    /// </summary>
    public class StateRepresentationPartImpl : IStateRepresentationPart
{
    private readonly IAttribute m_Attribute;
	
	private readonly object m_Value;


    public StateRepresentationPartImpl(IAttribute attribute, object value)
    {
        m_Attribute = attribute;
	    m_Value = value;
    }
	
	public object Value 
	{
        get { return m_Value; }
    }
	
	public IAttribute Attribute 
	{
        get { return m_Attribute; }
    }
}


    /// <summary>
    /// Constructing a transition mutates its source, target and region by registering itself with
    /// them. Guard and Effect start as the empty OCL expression and activity; Trigger starts null.
    /// </summary>
    public class TransitionImpl : ITransition
    {
        private readonly IVertex m_Source;
        private readonly IVertex m_Target;
        private readonly IRegion m_Region;
        private IExpression m_Guard = OclExpression.Empty;
        private ITrigger m_Trigger = null;
        private IActivity m_Effect = OclActivity.Empty;

        public TransitionImpl(RegionImpl Region, VertexImpl Source, VertexImpl Target)
        {
            // All arguments are checked before any registration, so a null argument leaves no
            // vertex or region partly linked.
            if (Region == null) throw new ArgumentNullException("Region");
            if (Source == null) throw new ArgumentNullException("Source");
            if (Target == null) throw new ArgumentNullException("Target");

            m_Region = Region;
            m_Source = Source;
            Source.OutgoingImpl.Add(this);
            m_Target = Target;
            Target.IncomingImpl.Add(this);

            Region.AddTransition(this);
        }

        public IRegion Region
        {
            get { return m_Region; }
        }

        public IExpression Guard
        {
            get { return m_Guard; }
            set { m_Guard = value; }
        }

        public IVertex Source
        {
            get { return m_Source; }
        }

        public IVertex Target
        {
            get { return m_Target; }
        }

        public ITrigger Trigger
        {
            get { return m_Trigger; }
            set { m_Trigger = value; }
        }

        public IActivity Effect
        {
            get { return m_Effect; }
            set { m_Effect = value; }
        }

        /// <summary>
        /// Passes when the target is among the states of the source's container, or the source
        /// among the target's. Otherwise it reports that the transition crosses a region boundary.
        /// Both vertices are cast to IState, so the check expects both ends to be states.
        /// </summary>
        public void PostEcoifySanityCheck(StateMachineImpl stateMachine)
        {
            if (!Source.Container.AllStates.Contains((IState)Target) &&
              !Target.Container.AllStates.Contains((IState)Source))
            {
                stateMachine.InitializationError(true, InterfacesStringRes.sTransitionCrossesRegionBoundary(Source.FullStatemachineName, Target.FullStatemachineName));
            }
        }
    }

    /// <summary>
    /// Registers the standard numeric and string/char conversions with an EcoTypeSystem.
    /// </summary>
    public class StdTypeConverterInstaller
    {
        /// <summary>
        /// The converter uses Convert.ChangeType, so a value out of the target's range throws
        /// OverflowException when converted, for example Int64 300 to Byte.
        /// </summary>
        public static void InstallGenericConverter(Type source, Type target, EcoTypeSystem TypeSystem)
        {
            TypeSystem.InstallConverter(source, target, new GenericTypeConverter(target));
        }
        /// <summary>
        /// Same conversion behaviour as InstallGenericConverter, registered through the type
        /// system's assignment-converter entry.
        /// </summary>
        public static void InstallAssignConverter(Type source, Type target, EcoTypeSystem TypeSystem)
        {
            TypeSystem.InstallAssignConverter(source, target, new GenericTypeConverter(target));
        }

        /// <summary>
        /// Converts with the current culture, which matters only when the input is text.
        /// </summary>
        private class GenericTypeConverter : ITypeConverter
        {
            private readonly Type m_TargetType;
            #region ITypeConverter Members

            public object Convert(object value)
            {
                return System.Convert.ChangeType(value, m_TargetType, CultureInfo.CurrentCulture);
            }

            #endregion

            public GenericTypeConverter(Type targetType)
            {
                m_TargetType = targetType;
            }
        }

        /// <summary>
        /// Indices into both numericTypes and the hasConverter matrix in Install, so their order
        /// must match that array.
        /// </summary>
        private static class NumericTypes
        {
            public const int _byte = 0;
            public const int _sbyte = 1;
            public const int _int16 = 2;
            public const int _uint16 = 3;
            public const int _int32 = 4;
            public const int _uint32 = 5;
            public const int _int64 = 6;
            public const int _uint64 = 7;
            public const int _single = 8;
            public const int _double = 9;
            public const int _decimal = 10;
            public const int firstnumericType = 0;
            public const int lastnumericType = 10;
            public const int firstintegertype = 0;
            public const int lastintegertype = 7;
        }

        /// <summary>
        /// Converts text to char: exactly one character gives that character, an empty string gives
        /// a space, and longer text throws ArgumentException.
        /// </summary>
        private class StringToCharConverter : ITypeConverter
        {
            #region ITypeConverter Members

            public object Convert(object value)
            {
                string s = (string)value;
                if (s.Length == 1)
                    return s[0];
                else if (s.Length == 0)
                    return ' ';
                else
                    throw new ArgumentException(InterfacesStringRes.sStringTooLong);
            }

            #endregion
        }

        /// <summary>
        /// Builds a directed conversion graph over the 11 numeric types, completes it transitively,
        /// and installs a converter for each edge, then adds assignment converters and the
        /// string/char pair.
        /// </summary>
        public static void Install(EcoTypeSystem typeSystem)
        {
            // hasConverter[i, j] true means a converter from numericTypes[i] to numericTypes[j].
            bool[,] hasConverter = new bool[11,11];

            Type[] numericTypes = new Type[11] { 
        typeof(byte), 
        typeof(sbyte), 
        typeof(Int16), 
        typeof(UInt16), 
        typeof(Int32), 
        typeof(UInt32), 
        typeof(Int64), 
        typeof(UInt64), 
        typeof(Single), 
        typeof(Double), 
        typeof(Decimal) };

            // See 5.6, Assignment Conversion, in EcoMetaModel pdf file.
            hasConverter[NumericTypes._byte, NumericTypes._uint16] = true;
            // Every seeded edge goes from a lower index to a higher one, which the closure loop
            // below relies on.
            hasConverter[NumericTypes._byte, NumericTypes._int16] = true;
            hasConverter[NumericTypes._sbyte, NumericTypes._int16] = true;
            hasConverter[NumericTypes._uint16, NumericTypes._uint32] = true;
            hasConverter[NumericTypes._uint16, NumericTypes._int32] = true;
            hasConverter[NumericTypes._int16, NumericTypes._int32] = true;
            hasConverter[NumericTypes._uint32, NumericTypes._uint64] = true;
            hasConverter[NumericTypes._uint32, NumericTypes._int64] = true;
            hasConverter[NumericTypes._int32, NumericTypes._int64] = true;
            hasConverter[NumericTypes._uint64, NumericTypes._single] = true;
            hasConverter[NumericTypes._int64, NumericTypes._single] = true;
            hasConverter[NumericTypes._uint64, NumericTypes._double] = true;
            hasConverter[NumericTypes._int64, NumericTypes._double] = true;
            hasConverter[NumericTypes._uint64, NumericTypes._decimal] = true;
            hasConverter[NumericTypes._int64, NumericTypes._decimal] = true;

            bool allConverters;

            // Repeats passes until one adds no edge. Checking only i < j < k suffices because
            // every edge points to a higher index. Example: byte to int16 plus int16 to int32 adds
            // byte to int32, which then chains on to int64, single, double and decimal. No edge
            // from single to double is seeded, so none arises here.
            do
            {
                allConverters = true;
                for (int i = NumericTypes._byte; i <= NumericTypes._single; i++)
                    for (int j = i + 1; j <= NumericTypes._double; j++)
                        for (int k = j + 1; k <= NumericTypes._decimal; k++)
                            if (hasConverter[i, j] && hasConverter[j, k] && !hasConverter[i, k])
                            {
                                hasConverter[i, k] = true;
                                allConverters = false;
                            }
            } while (!allConverters);

            // See EcoMetaModel, 5.6, third table (Conversion...)
            for (int i = NumericTypes._byte; i <= NumericTypes._decimal; i++)
                for (int j = NumericTypes._byte; j <= NumericTypes._decimal; j++)
                    if (hasConverter[i, j])
                        InstallGenericConverter(numericTypes[i], numericTypes[j], typeSystem);

            // Assignment converters go between every ordered pair of distinct integer types, 8 × 7
            // = 56 pairs, narrowing ones included. An out-of-range value therefore throws
            // OverflowException at conversion time.
            for (int i = NumericTypes._byte; i <= NumericTypes._uint64; i++)
                for (int j = NumericTypes._byte; j <= NumericTypes._uint64; j++)
                    if (i != j)
                        InstallAssignConverter(numericTypes[i], numericTypes[j], typeSystem);

            // Override noncommon converters
            InstallGenericConverter(typeof(float), typeof(double), typeSystem);
            // Together with the line above, covers the Single/Double pair the seeded table leaves
            // out, and registers double to float only as an assignment conversion.
            InstallAssignConverter(typeof(double), typeof(float), typeSystem);

            // String - char conversion, see OclStandardLibrary            
            InstallGenericConverter(typeof(char), typeof(String), typeSystem);
            // Uses StringToCharConverter rather than ChangeType, so an empty string becomes a
            // space instead of failing.
            typeSystem.InstallAssignConverter(typeof(String), typeof(char), new StringToCharConverter());



        }

    }

    /// <summary>
    /// Keeps values in insertion order in a list and builds a tag dictionary lazily for faster
    /// lookup; once built, Add and Remove keep both in step. Add does not check duplicates: with
    /// two equal tags, the list search finds the first while the dictionary holds the last added.
    /// </summary>
    public sealed class TaggedValueCollectionImpl : ITaggedValueCollection
    {
        /// <summary>
        /// The dictionary is built on the first GetItemByTag call made while more than 5 values are
        /// held, that is, from 6 on.
        /// </summary>
        private const int dictionaryLimit = 5;
        private Dictionary<string, ITaggedValue> m_TVDictionary; 
        private readonly List<ITaggedValue>
        m_List = new List<ITaggedValue>(1);
       
        public TaggedValueCollectionImpl()
        {
        }
        public global::System.Collections.IEnumerator GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
        public bool IsSynchronized
        {
            get { return false; }
        }
        public object SyncRoot
        {
            get { return this; }
        }
        public void CopyTo(Array arr, int index)
        {
            ((ICollection)m_List).CopyTo(arr, index);
        }
        /// <summary>
        /// Every caller of Empty receives this one instance.
        /// </summary>
        private static readonly TaggedValueCollectionImpl c_Empty = new TaggedValueCollectionImpl();
        public static ITaggedValueCollection Empty
        {
            get
            {
                return c_Empty;
            }
        }
        /// <summary>
        /// Removes, then appends, so a replaced tag moves to the end of the index order.
        /// </summary>
        public void SetValue(string tag, string value)
        {
            Remove(tag);
            Add(tag, value);
        }
        public void Add(string tag, string value)
        {
            ITaggedValue tv = new TaggedValueImpl(tag, value);
            m_List.Add(tv);
            if (m_TVDictionary != null)
                m_TVDictionary[tag] = tv;
        }
        public void Remove(string tag)
        {
            ITaggedValue tv = GetItemByTag(tag);
            if (tv == null)
                return;
            m_List.Remove(tv);
            if (m_TVDictionary != null)
                m_TVDictionary.Remove(tag);
        }
        /// <summary>
        /// Example: with 6 values and no dictionary yet, this call builds it from the list, and
        /// every later lookup uses it.
        /// </summary>
        public ITaggedValue GetItemByTag(string tag)
        {
            if (m_TVDictionary == null && m_List.Count > dictionaryLimit)
            {
                m_TVDictionary = new Dictionary<string, ITaggedValue>();
                foreach (ITaggedValue tv in m_List)
                    m_TVDictionary[tv.Tag] = tv;
            }

            if (m_TVDictionary != null)
            {
                ITaggedValue taggedValue = null;
                m_TVDictionary.TryGetValue(tag, out taggedValue);
                return taggedValue;
            }
            else
            {
                foreach (ITaggedValue tv in m_List)
                    if (tv.Tag == tag)
                        return tv;
                return null;
            }
        }
        public ITaggedValue this[int index]
        {
            get { return m_List[index]; }
        }
        public int Count
        {
            get { return m_List.Count; }
        }
        /// <summary>
        /// Returns defaultValue when the tag is absent; the one-argument overload throws
        /// ArgumentOutOfRangeException instead.
        /// </summary>
        public string ValueForTag(string tag, string defaultValue)
        {
            ITaggedValue tv = GetItemByTag(tag);
            if (tv == null)
                return defaultValue;
            else
                return tv.Value;
        }
        public string ValueForTag(string tag)
        {
            ITaggedValue tv = GetItemByTag(tag);
            if (tv == null)
                throw new ArgumentOutOfRangeException(InterfacesStringRes.sNoValueForTag(tag));
            return tv.Value;
        }
    }
    /// <summary>
    /// Passes tags and values through a static table so equal strings share one instance. The table
    /// only grows, and a null tag or value throws ArgumentNullException from the Dictionary lookup.
    /// </summary>
    public sealed class TaggedValueImpl : ITaggedValue
    {
        private static readonly Dictionary<string, string> C_Strings = new Dictionary<string, string>();

        private static string GetShared(string s)
        {
            string shared;
            if (!C_Strings.TryGetValue(s, out shared))
            {
                shared = s;
                C_Strings[shared] = shared;
            }
            return shared;
        }
        private readonly string m_Tag;
        private readonly string m_Value;

        public TaggedValueImpl(string tag, string value)
        {
            m_Tag = GetShared(tag);
            m_Value = GetShared(value);
        }
        #region ITaggedValue Members

        /// <summary>
        /// Implemented explicitly, so Tag and Value are reachable only through ITaggedValue.
        /// </summary>
        string ITaggedValue.Tag
        {
            get { return m_Tag; }
        }
        string ITaggedValue.Value
        {
            get { return m_Value; }
        }
        #endregion
    }

/// <summary>
/// Layers three sources: shared read-only defaults, m_Overrides for tags the defaults already
/// contain, and m_OtherValues for tags they lack. Indexing lists the defaults first, with overrides
/// substituted in place, followed by the other values.
/// </summary>
public sealed class DefaultedTaggedValueImpl : ITaggedValueCollection, ICollection, IEnumerable
{
    private readonly ITaggedValueCollection m_DefaultValues;
    /// <summary>
    /// Created on first override; it holds only tags whose value differs from the default.
    /// </summary>
    private Dictionary<string, ITaggedValue> m_Overrides;
    private TaggedValueCollectionImpl m_OtherValues;

    public DefaultedTaggedValueImpl(ITaggedValueCollection defaultValues)
    {
        m_DefaultValues = defaultValues;
    }
    #region ITaggedValueCollection Members

    public int Count
    {
        get 
        {
          if (m_OtherValues == null)
            return m_DefaultValues.Count;
          else
            return m_DefaultValues.Count + m_OtherValues.Count;
        }
    }
    /// <summary>
    /// Example: with 3 defaults and 2 other values, index 4 returns m_OtherValues[1], while index 1
    /// returns the override for defaults[1]'s tag if one exists, else the default itself.
    /// </summary>
    public ITaggedValue this[int index]
    {
        get 
        {
          if (index >= m_DefaultValues.Count && m_OtherValues != null)
            return m_OtherValues[index - m_DefaultValues.Count];
          else
          {
            ITaggedValue taggedValue = m_DefaultValues[index];
            if (m_Overrides != null && m_Overrides.ContainsKey(taggedValue.Tag))
              return m_Overrides[taggedValue.Tag];
            else
              return taggedValue;
          }
        }
    }
    /// <summary>
    /// Searches other values, then overrides, then defaults. SetValue never puts a tag that exists
    /// in the defaults into m_OtherValues, so the first two layers do not share tags.
    /// </summary>
    public ITaggedValue GetItemByTag(string tag)
    {
        ITaggedValue taggedValue = null;
        if (m_OtherValues != null)
            taggedValue = m_OtherValues.GetItemByTag(tag);
        if (taggedValue == null && m_Overrides != null)
            m_Overrides.TryGetValue(tag, out taggedValue);
        if (taggedValue == null)
            taggedValue = m_DefaultValues.GetItemByTag(tag);
        return taggedValue;
    }

    /// <summary>
    /// Example: with default Color=Red, SetValue("Color", "Blue") stores an override, and
    /// SetValue("Color", "Red") removes it so the default shows again. A tag absent from the
    /// defaults is stored in m_OtherValues.
    /// </summary>
    public void SetValue(string tag, string value)
    {
      ITaggedValue defaultTaggedValue = m_DefaultValues.GetItemByTag(tag);
      if (defaultTaggedValue != null)
      {
        // Overriding API
        if (defaultTaggedValue.Value == value)
        {
          if (m_Overrides != null)
            m_Overrides.Remove(tag);
        }
        else
        {
          if (m_Overrides == null)
            m_Overrides = new Dictionary<string, ITaggedValue>();
          m_Overrides[tag] = new TaggedValueImpl(tag, value);
        }
      }
      else
      {
        if (m_OtherValues == null)
          m_OtherValues = new TaggedValueCollectionImpl();
        m_OtherValues.SetValue(tag, value);
      }
    }
    #endregion

    /// <summary>
    /// Copies through the indexer, so overrides appear at their defaults' positions.
    /// </summary>
    void ICollection.CopyTo(Array array, int index)
    {
      if (array == null)
        throw new ArgumentNullException("array");
      for (int i = 0; i < Count; i++)
        array.SetValue(this[i], i + index);
    }

    object ICollection.SyncRoot
    {
      get { return this; }
    }
    bool ICollection.IsSynchronized
    {
      get { return false; }
    }
    public IEnumerator GetEnumerator()
    {
      return new Enumerator(this);
    }

    /// <summary>
    /// Reads the owner live and does not detect changes made during enumeration.
    /// </summary>
    private sealed class Enumerator : IEnumerator
    {
      private readonly DefaultedTaggedValueImpl m_Owner;
      int m_Index = -1;

      public Enumerator(DefaultedTaggedValueImpl owner)
      {
        m_Owner = owner;
      }
      #region IEnumerator Members

      public void Reset()
      {
        m_Index = -1;
      }

      /// <summary>
      /// The index stops at count, so calls after the end keep returning false. Example with count
      /// 2: -1 to 0 is true, 1 is true, 2 is false, and it stays at 2.
      /// </summary>
      public bool MoveNext()
      {
        int count = m_Owner.Count;
        if (m_Index < count)
          m_Index++;
        return m_Index < count;
      }

      /// <summary>
      /// Throws before the first MoveNext and after the end.
      /// </summary>
      public object Current
      {
        get 
        {
          if (m_Index < 0 || m_Index >= m_Owner.Count)
            throw new InvalidOperationException();
          return m_Owner[m_Index]; 
        }
      }
      #endregion
    }

    #region ITaggedValueCollection Members


    public string ValueForTag(string tag, string defaultValue)
    {
        ITaggedValue tv = GetItemByTag(tag);
        if (tv == null)
            return defaultValue;
        else
            return tv.Value;
    }

    public string ValueForTag(string tag)
    {
        ITaggedValue tv = GetItemByTag(tag);
        if (tv == null)
            throw new ArgumentOutOfRangeException(InterfacesStringRes.sNoValueForTag(tag));
        return tv.Value;

    }

    #endregion

    /// <summary>
    /// Appends only the overrides, sorted by tag so the output does not depend on dictionary order;
    /// defaults and other values add nothing. Example: overrides {B=2, A=1} give " TV:A=1 TV:B=2".
    /// </summary>
    public void CollectCheckSumData(System.Text.StringBuilder sb)
    {
        if (m_Overrides != null)
        {
            List<ITaggedValue> sorted = new List<ITaggedValue>();
            foreach (var v in m_Overrides.Values)
                sorted.Add(v);

            sorted.Sort(new TaggedValueComparer());

            foreach (var v in sorted)
            {
                sb.Append(" TV:");
                sb.Append(v.Tag);
                sb.Append("=");
                sb.Append(v.Value);
            }
        }
    }

    private class TaggedValueComparer : IComparer<ITaggedValue>
    {
        public int Compare(ITaggedValue x, ITaggedValue y)
        {
            // string.Compare without options compares by the current culture's rules.
            return string.Compare(x.Tag, y.Tag);
        }
    }

}


    /// <summary>
    /// Holds lower and upper bounds parsed from a text such as "0..1" or "1..*".
    /// </summary>
    public class MultiplicityImpl : IMultiplicity
    {
        private readonly string m_Multiplicity;

        private readonly int m_Upper;

        private readonly int m_Lower;

        private readonly bool m_IsUnbounded;

        private readonly bool m_IsSingle;

        private static readonly Dictionary<string, IMultiplicity> L_Dictionary = new Dictionary<string, IMultiplicity>();

        /// <summary>
        /// Instances are cached by the exact string passed in, before trimming. " 1" and "1"
        /// therefore get separate but equal instances. The lookup is done inside the lock so
        /// that two racing callers store a single instance.
        /// </summary>
        public static IMultiplicity GetMultiplicity(string multiplicity)
        {
            IMultiplicity res;
            lock (L_Dictionary)
            {
                if (!L_Dictionary.TryGetValue(multiplicity, out res))
                {
                    res = new MultiplicityImpl(multiplicity);
                    L_Dictionary[multiplicity] = res;
                }
            }
            return res;
        }

        /// <summary>
        /// Built directly rather than through GetMultiplicity, so GetMultiplicity("1") returns a
        /// separate, equal instance.
        /// </summary>
        private static readonly IMultiplicity C_Single = new MultiplicityImpl("1");

        private static readonly IMultiplicity C_Multi = new MultiplicityImpl("*");

        public static IMultiplicity Single
        {
            get { return C_Single; }
        }

        public static IMultiplicity Multi
        {
            get { return C_Multi; }
        }

        /// <summary>
        /// Integer style allows surrounding whitespace and a leading sign; any text that fails to
        /// parse, overflow included, yields defaultValue.
        /// </summary>
        private static int ParseWithDefault(string value, int defaultValue)
        {
            int res;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out res))
                return res;
            else
                return defaultValue;
        }

        /// <summary>
        /// Examples: "0..1" gives 0 and 1; "1..*" gives 1 and int.MaxValue; "3" gives 3 and 3; "*"
        /// gives 0 and int.MaxValue. An empty or all-blank string leaves both bounds at 0, so it is
        /// neither single nor unbounded.
        /// </summary>
        private MultiplicityImpl(string multiplicity)
        {
            if (multiplicity == null)
                throw new ArgumentNullException("multiplicity");

            m_Multiplicity = multiplicity.Trim();
            if (m_Multiplicity.Length != 0)
            {
                // Only the first ".." splits, so "1..2..3" leaves "2..3" as the upper text, which
                // fails to parse and becomes int.MaxValue.
                int delimiterIdx = m_Multiplicity.IndexOf("..");

                string lower = string.Empty;
                string upper = string.Empty;

                if (delimiterIdx == -1)
                {
                    lower = m_Multiplicity;
                    upper = m_Multiplicity;
                }
                else
                {
                    lower = m_Multiplicity.Substring(0, delimiterIdx);
                    upper = m_Multiplicity.Substring(delimiterIdx + 2);
                }

                // "n" or "*" as lower bound means 0; other unparsable text also yields 0.
                if (lower == "n" || lower == "*")
                    m_Lower = 0;
                else
                    m_Lower = ParseWithDefault(lower, 0);

                if (upper == "n" || upper == "*")
                    m_Upper = int.MaxValue;
                else
                    m_Upper = ParseWithDefault(upper, int.MaxValue);
            }
            // Both flags depend on the upper bound alone: "0..1" and "1" are both single, and an
            // unparsable upper bound counts as unbounded.
            m_IsUnbounded = m_Upper == int.MaxValue;
            m_IsSingle = m_Upper == 1;
        }

        #region IMultiplicity Members

        int IMultiplicity.Lower
        {
            get { return m_Lower; }
        }
        int IMultiplicity.Upper
        {
            get { return m_Upper; }
        }
        bool IMultiplicity.IsUnbounded
        {
            get { return m_IsUnbounded; }
        }
        bool IMultiplicity.IsSingle
        {
            get { return m_IsSingle; }
        }

        #endregion
        /// <summary>
        /// Returns the trimmed text, not the string that was passed in.
        /// </summary>
        public string Multiplicity
        {
            get { return m_Multiplicity; }
        }
    }

}
