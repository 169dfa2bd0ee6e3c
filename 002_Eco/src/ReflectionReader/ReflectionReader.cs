/*
 * Builds an Eco type system from .NET types marked with UML attributes, using reflection. Convert
 * creates a fresh EcoTypeSystem and runs DoConvert, which reads each package in turn. Reading a
 * package pulls in its classes, properties, methods and associations through a cache of converted
 * types. References that can't be settled in that first pass are queued: string-named association
 * ends, association classes, non-navigable ends, and method parameters. They are resolved in a
 * fixed order only after every package has been read. Consistency checks follow, then the type
 * system is finalized. Any exception is turned into an initialization error on the returned type
 * system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Eco.UmlRt;
using Eco.UmlRt.Impl;
using Eco.UmlCodeAttributes;
using Eco.Interfaces;
using Eco.Support;

namespace Eco.ReflectionReader
{
    /// <summary>
    /// The reader keeps per-conversion state in its fields. DoConvert resets that state, so one
    /// instance can run several conversions one after another.
    /// </summary>
    public class ReflectionReader
    {
        #region Fields
        /// <summary>
        /// Names of UML meta attributes, compared with UmlMetaAttributeAttribute.Name when reading
        /// classes, properties, methods and packages.
        /// </summary>
        private const string Attribute_association = "association";
        private const string Attribute_multiplicity = "multiplicity";
        private const string Attribute_ownedElement = "ownedElement";
        private const string Attribute_initialValue = "initialValue";
        private const string Attribute_constraint = "constraint";
        private const string Attribute_aggregation = "aggregation";
        private const string Attribute_changeability = "changeability";
        private const string Attribute_ordering = "ordering";
        private const string Attribute_isQuery = "isQuery";

        /// <summary>
        /// MetaType strings of UmlElement attributes that decide how a reflected type or member is
        /// converted.
        /// </summary>
        private const string Meta_AssociationEnd = "AssociationEnd";
        private const string Meta_Association = "Association";
        private const string Meta_Package = "Package";
        private const string Meta_AssociationClass = "AssociationClass";

        /// <summary>
        /// Every converted class, keyed by its CLR type. The entry is added before a class's
        /// superclass and members are read, so self-references and cycles hit this cache instead of
        /// recursing again.
        /// </summary>
        private Dictionary<Type, ClassData> m_ClassByType = null;
        /// <summary>
        /// Every association created, keyed by its CLR type. It is compared against
        /// m_PackageAssociations to find associations that no included package declares.
        /// </summary>
        private Dictionary<Type, UmlAssociation> m_AssociationByType = null;
        /// <summary>
        /// Association and association-class types found directly in a package. Any association
        /// created elsewhere that is missing here is rejected at the end of DoConvert.
        /// </summary>
        private List<Type> m_PackageAssociations = null;
        /// <summary>
        /// Association ends that name their association by string. They are bound once all packages
        /// are read and the association exists under that name.
        /// </summary>
        private List<AssociationLink> m_UnresolvedAssociationEnds = null;
        /// <summary>
        /// Nested association-end types without a property. Their ends are created after the named
        /// ends are bound, because the owning class is taken from an existing end.
        /// </summary>
        private List<NonNavigableAssociationEndData> m_UnresolvedNonNaviagableAssociationEnds = null;
        /// <summary>
        /// Classes that name their association by string. They are linked in the second pass, the
        /// same way as m_UnresolvedAssociationEnds.
        /// </summary>
        private List<AssociationClassLink> m_UnresolvedAssociationClasses = null;
        /// <summary>
        /// Methods whose parameter and return types are resolved only after all classes are known,
        /// because ResolveType looks them up in m_ClassByType.
        /// </summary>
        private List<Method> m_MethodsToScanForParameters = null;
        private EcoTypeSystem m_EcoTypeSystem = null;
        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Follows the element's "association" meta attribute to its association type and returns
        /// that association, creating it if needed. If no such meta attribute exists, it throws
        /// with the element's full type name.
        /// </summary>
        public UmlAssociation EnsureElement_GetAssociation( Type t, CustomAttributeCracker attributes )
        {
            foreach ( UmlMetaAttributeAttribute a in attributes.MetaAttributes )
                if ( a.Name == Attribute_association )
                    return GetEnsuredAssociation( a.Value as Type, new CustomAttributeCracker( a.Value as Type ) );

            throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sAssociationNotMarkedWithAttribute( t.FullName ) ) );
        }

        #endregion Public Methods

        #region Private Methods (Structure)
        /// <summary>
        /// Handles one nested type of a package. An AssociationEnd type is queued as a
        /// non-navigable end of its association. An Association type is created, added to the
        /// package, and its own nested AssociationEnd types are queued against it. Types with any
        /// other or no UmlElement are ignored here; classes arrive through the package's
        /// ownedElement list instead.
        /// </summary>
        private void EnsureElement( Package package, Type t, CustomAttributeCracker attributes )
        {
            if( attributes.UmlElement != null )
            {
                if( attributes.UmlElement.MetaType == Meta_AssociationEnd )
                {
                    UmlAssociation uas = EnsureElement_GetAssociation( t, attributes );
                    m_UnresolvedNonNaviagableAssociationEnds.Add( new NonNavigableAssociationEndData( t, attributes, uas ) );
                }
                else if( attributes.UmlElement.MetaType == Meta_Association )
                {
                    // Recording the type here marks the association as declared by a package. The
                    // final check in DoConvert depends on this.
                    m_PackageAssociations.Add( t );
                    UmlAssociation uas = GetEnsuredAssociation( t, attributes );
                    package.AddAssociation( uas );
                    Type[] AllTypes = t.GetNestedTypes( BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public );
                    foreach( Type a in AllTypes )
                    {
                        CustomAttributeCracker y = new CustomAttributeCracker( a );
                        if( y.UmlElement != null && y.UmlElement.MetaType == Meta_AssociationEnd )
                            m_UnresolvedNonNaviagableAssociationEnds.Add( new NonNavigableAssociationEndData( a, y, uas ) );
                    }
                }
            }
        }

        /// <summary>
        /// Creates a Package named after the type and reads its ownedElement entries. Each entry is
        /// either a sub-package or a class, and anything else throws. It then reads tagged values
        /// and nested association types. The method recurses for sub-packages that have not been
        /// read yet.
        /// </summary>
        private Package ReadPackage( Type pkg )
        {
            Package package = new Package( pkg.Name, m_EcoTypeSystem );
            CustomAttributeCracker cx = new CustomAttributeCracker( pkg );
            if( cx.UmlElement != null )
                package.Id = cx.UmlElement.Id;
            foreach( UmlMetaAttributeAttribute a in cx.MetaAttributes )
            {
                if( a.Name == Attribute_ownedElement )
                {
                    // Each ownedElement value must be a Type, and that type must carry a
                    // UmlElement; otherwise the whole conversion is aborted.
                    if( a.Value == null || !( a.Value is Type ) )
                        throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sInvalidOwnedElementAttribute( pkg.Name ) ) );
                    Type ownedElement = a.Value as Type;
                    CustomAttributeCracker ax = new CustomAttributeCracker( ownedElement );
                    if( ax.UmlElement == null )
                        throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sOwnedElementWithNoUmlElementAttribute( pkg.Name, ownedElement.Name ) ) );
                    else if( ax.UmlElement.MetaType == Meta_Package )
                    {
                        // A package already in AllPackages under the same name is reused rather
                        // than read again. So a package listed both directly and as a sub-package
                        // is built only once.
                        Package innerPackage = m_EcoTypeSystem.AllPackages.GetItemByName( ownedElement.Name ) as Package;
                        if( innerPackage == null )
                            innerPackage = ReadPackage( ownedElement );
                        package.AddPackage( innerPackage );
                    }
                    else
                    {
                        // GetClassData returns the cached ClassData if the class was already
                        // reached through an association or superclass. It returns null only when
                        // the type has no UmlElement.
                        ClassData d = GetClassData( ownedElement, ax );
                        if( d == null )
                            throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sTypeNotAnEcoClass( ownedElement.FullName ) ) );
                        package.AddClass( d.UmlClass );
                        // For an association class declared as a single type, the association
                        // created with the class is registered in this package as well.
                        if( d.IsOldStyleAssociationClass )
                            package.AddAssociation( d.UmlClass.AssociationInfo );
                        // Marks the class as declared by a package. Classes reached only through
                        // references stay unmarked and make DoConvert throw.
                        d.FoundInPackage = true;
                        if( ax.UmlElement.MetaType == Meta_AssociationClass )
                            m_PackageAssociations.Add( ownedElement );
                    }
                }
            }
            GetTaggedValues( pkg, cx, package );
            // RegionDefinitions values are appended to the type system's current value without a
            // separator. For example, packages with "A" and "B" give "AB".
            foreach( UmlTaggedValueAttribute taggedValue in cx.TaggedValues )
                if( taggedValue.Tag == EcoTaggedValues.RegionDefinitions.Tag )
                    m_EcoTypeSystem.TaggedValueImpl.SetValue( EcoTaggedValues.RegionDefinitions.Tag, EcoTaggedValues.RegionDefinitions.GetValue( (ITaggedValueCollection)m_EcoTypeSystem.TaggedValueImpl, "" ) + taggedValue.Value );

            Type[] AllTypes = pkg.GetNestedTypes( BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public );
            foreach( Type y in AllTypes )
                EnsureElement( package, y, new CustomAttributeCracker( y ) );

            return package;
        }

        /// <summary>
        /// Returns the association for a type from the cache, or creates it. A second association
        /// type with the same short name throws. The type's MetaType must be Association or
        /// AssociationClass; for the latter the class is converted too and its association is
        /// returned.
        /// </summary>
        private UmlAssociation GetEnsuredAssociation( Type t, CustomAttributeCracker Attributes )
        {
            if( m_AssociationByType.TryGetValue( t, out UmlAssociation uas ) )
                return uas;
            if( m_EcoTypeSystem.Associations.GetItemByName( t.Name ) != null )
                throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sDuplicateAssociationName( t.FullName, t.Name ) ) );

            if( Attributes.UmlElement != null )
            {
                if( Attributes.UmlElement.MetaType == Meta_Association )
                    return ConvertAssociation( t, Attributes );
                if( Attributes.UmlElement.MetaType == Meta_AssociationClass )
                    return ConvertAssociationClass( t, Attributes ).UmlClass.AssociationInfo;
            }
            throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sTypenotAnEcoAssociation( t.FullName ) ) );
        }

        /// <summary>
        /// Copies the initialValue meta attribute, given as a string or char, into the attribute as
        /// an OCL expression.
        /// </summary>
        public static void ReadAttributeUmlAttributes( CustomAttributeCracker Attributes, UmlAttribute Attr )
        {
            foreach( UmlMetaAttributeAttribute a in Attributes.MetaAttributes )
            {
                if( a.Name == Attribute_initialValue )
                    Attr.InitialValue = new OclExpression( GetAsString( a.Value ) );
            }
        }

        /// <summary>
        /// Reads class-level meta attributes. Constraints become named constraints. An association
        /// link makes the class an association class, either right away for a Type value or in the
        /// second pass for a name.
        /// </summary>
        private void ReadClassUmlAttributes( Type c, CustomAttributeCracker Attributes, UmlClass aClass )
        {
            string[] keyAndValue;
            string key;
            string value;

            foreach( UmlMetaAttributeAttribute a in Attributes.MetaAttributes )
            {
                if( a.Name == Attribute_constraint )
                {
                    // Surrounding quotes are trimmed and the text is split at the first '=' only.
                    // For example, "\"Adult=age >= 18\"" gives key "Adult" and body "age >= 18".
                    // Text without '=' gives an empty body.
                    keyAndValue = GetAsString( a.Value ).Trim( '"' ).Split( new Char[] { '=' }, 2 );
                    key = keyAndValue[0];
                    value = keyAndValue.Length == 2 ? ( value = keyAndValue[1] ) : "";
                    aClass.AddConstraint( new Constraint( key, value, "", false ), m_EcoTypeSystem );
                }
                else if( a.Name == Attribute_association )
                {
                    // A string or char value names the association, possibly with a namespace.
                    // Only the last dotted segment is kept, because associations are looked up by
                    // short name later.
                    if( a.Value is string || a.Value is char )
                        m_UnresolvedAssociationClasses.Add( new AssociationClassLink( UnqualifiedName( GetAsString( a.Value ) ), aClass ) );
                    else
                    {
                        // Links are set in both directions so the class and the association each
                        // know the other.
                        UmlAssociation ulink = GetEnsuredAssociation( a.Value as Type, new CustomAttributeCracker( a.Value as Type ) );
                        ulink.AssociationClass = aClass;
                        aClass.AssociationInfo = ulink;
                    }
                }
            }
        }


        /// <summary>
        /// Handles one type that is both class and association. It is converted as a class and then
        /// as an association with the same name and Id. IsOldStyleAssociationClass tells
        /// ReadPackage to add the association to the package as well.
        /// </summary>
        private ClassData ConvertAssociationClass( Type ac, CustomAttributeCracker Attributes )
        {
            ClassData d = ConvertClass( ac, Attributes );
            UmlAssociation t = ConvertAssociation( ac, Attributes );
            t.AssociationClass = d.UmlClass;
            d.UmlClass.AssociationInfo = t;
            d.IsOldStyleAssociationClass = true;
            return d;
        }



        /// <summary>
        /// Creates the UmlClass and registers it in the cache and the type system before anything
        /// else. It then reads tagged values, abstractness, Id, class meta attributes, superclass,
        /// declared properties and declared methods. Only members with a UmlElement are converted.
        /// </summary>
        private ClassData ConvertClass( Type c, CustomAttributeCracker Attributes )
        {
            UmlClass aClass = new UmlClass( c.Name, m_EcoTypeSystem );
            ClassData d = new ClassData( aClass, Attributes.StateMachines );
            m_ClassByType[c] = d;
            aClass.ObjectType = c;
            m_EcoTypeSystem.AddClass( aClass );
            GetTaggedValues( c, Attributes, aClass );
            aClass.IsAbstract = c.IsAbstract;
            if( Attributes.UmlElement != null )
                aClass.Id = Attributes.UmlElement.Id;
            ReadClassUmlAttributes( c, Attributes, aClass );
            // The superclass is converted on demand. A base type without a UmlElement gives no Eco
            // superclass.
            aClass.SetSuperClass( GetClass( c.BaseType, new CustomAttributeCracker( c.BaseType ) ) );
            // DeclaredOnly limits the scan to members declared in this type, because inherited
            // members belong to the superclass's UmlClass.
            PropertyInfo[] AttributesAndAssociationEnds = c.GetProperties( BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
            foreach( PropertyInfo p in AttributesAndAssociationEnds )
            {
                CustomAttributeCracker pa = new CustomAttributeCracker( p );
                if( pa.UmlElement != null )
                    ConvertProperty( p, pa, aClass );
            }
            MethodInfo[] Methods = c.GetMethods( BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
            foreach( MethodInfo m in Methods )
            {
                CustomAttributeCracker ma = new CustomAttributeCracker( m );
                if( ma.UmlElement != null && !m.IsConstructor && !ma.EcoAutoGenerated && !ma.EcoAutoMaintained )
                    ConvertMethod( m, ma, aClass );
            }
            return d;
        }

        /// <summary>
        /// Decides HasUserCode in this order. An explicit HasUserCode tagged value wins. Next,
        /// auto-maintained members never have user code. Otherwise the result is whether the type
        /// has a property named with a leading underscore, for example "_Name" for "Name".
        /// </summary>
        private bool CheckHasUserCode( Type t, string memberName, CustomAttributeCracker Attributes )
        {
            foreach( UmlTaggedValueAttribute a in Attributes.TaggedValues )
                if( a.Tag == EcoTaggedValues.HasUserCode.Tag )
                    return UmlTaggedValues.AsBool( a.Value );
            if( Attributes.EcoAutoMaintained )
                return false;
            return ( null != t.GetProperty( "_" + memberName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public ) );
        }

        /// <summary>
        /// Finds the domain class behind the property type. It tries the type itself, then the
        /// single generic argument (IList&lt;Person&gt; gives Person), then a
        /// UmlCollectionAttribute element type. AssociationEnd properties become navigable
        /// association ends; every other marked property becomes a UmlAttribute.
        /// </summary>
        private void ConvertProperty( PropertyInfo p, CustomAttributeCracker attributes, UmlClass class_ )
        {
            UmlClass c = GetClass( p.PropertyType, new CustomAttributeCracker( p.PropertyType ) );
            if( c == null && p.PropertyType.IsGenericType )
            {
                Type[] ga = p.PropertyType.GetGenericArguments();
                if( ga.Length == 1 )
                    c = GetClass( ga[0], new CustomAttributeCracker( ga[0] ) );
            }
            if( c == null )
            {
                UmlCollectionAttribute colorattr = Attribute.GetCustomAttribute( p.PropertyType, typeof( UmlCollectionAttribute ) ) as UmlCollectionAttribute;
                if( colorattr != null )
                    c = GetClass( colorattr.ElementType, new CustomAttributeCracker( colorattr.ElementType ) );
            }

            if( attributes.UmlElement != null && attributes.UmlElement.MetaType == Meta_AssociationEnd )
            {
                if( c == null )
                    m_EcoTypeSystem.InitializationError( false, InterfacesStringRes.UnknownTypeOfOtherEnd( class_.Name, p.Name, p.PropertyType ) );
                AssociationEndNormal ae = new AssociationEndNormal( class_, p.Name );
                ae.PropertyInfo = p;
                ae.HasUserCode = false;
                if( attributes.UmlElement != null )
                    ae.Id = attributes.UmlElement.Id;
                ae.ClassOfOppositeEnd = c;
                ConvertStructuralFeature( p, attributes, ae );
                ae.IsNavigable = true;
                ReadAssociationEndUmlAttributes( p, attributes, ae );
                // Ordering is set after ReadAssociationEndUmlAttributes so the multiplicity is
                // known. An end is ordered only if tagged Ordered and not single-valued.
                if( EcoTaggedValues.Ordered.GetValue( ae.TaggedValues, false ) && !ae.Multiplicity.IsSingle )
                    ae.Ordering = OrderingKind.Ordered;
                else
                    ae.Ordering = OrderingKind.Unordered;
            }
            else
            {
                IClassifier y;
                if( c != null )
                {
                    // An attribute whose type is a domain class is reported and given int as a
                    // placeholder type. Unsupported CLR types below are handled the same way.
                    y = m_EcoTypeSystem.GetEnsuredSimpleType( typeof( int ) );
                    m_EcoTypeSystem.InitializationError( false, InterfacesStringRes.sInvalidAttributeTypeDomainClass( class_.Name, p.Name, p.PropertyType ) );
                }
                else
                {
                    if( UmlRtSupport.IsValidEcoAttributeType( p.PropertyType ) )
                        y = m_EcoTypeSystem.GetEnsuredSimpleType( p.PropertyType );
                    else
                    {
                        y = m_EcoTypeSystem.GetEnsuredSimpleType( typeof( int ) );
                        m_EcoTypeSystem.InitializationError( false, InterfacesStringRes.sInvalidAttributeType( class_.Name, p.Name, p.PropertyType ) );
                    }
                }
                UmlAttribute attr = new UmlAttribute( class_, p.Name, y );
                if( attributes.UmlElement != null )
                    attr.Id = attributes.UmlElement.Id;
                attr.PropertyInfo = p;
                attr.HasUserCode = CheckHasUserCode( class_.ObjectType, p.Name, attributes );
                ConvertStructuralFeature( p, attributes, attr );
                ReadAttributeUmlAttributes( attributes, attr );
            }
        }

        /// <summary>
        /// Returns the cached ClassData, or null for a type without a UmlElement. Otherwise it
        /// converts the type as a class or association class. A different type with an already used
        /// short name throws, naming both full type names.
        /// </summary>
        private ClassData GetClassData( Type c, CustomAttributeCracker attributes )
        {
            if( m_ClassByType.TryGetValue( c, out ClassData d ) )
                return d;

            if( attributes.UmlElement == null )
                return null;

            if( m_EcoTypeSystem.TopSortedClasses.GetItemByName( c.Name ) != null )
                throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sDuplicateClassName( c.FullName, ( m_EcoTypeSystem.TopSortedClasses.GetItemByName( c.Name ) as IClassifier ).ObjectType.FullName ) ) );

            if( attributes.UmlElement.MetaType == Meta_AssociationClass )
                return ConvertAssociationClass( c, attributes );
            return ConvertClass( c, attributes );
        }

        /// <summary>
        /// Keeps the part before the first '=', or the part after it when '=' comes first. For
        /// example, "Person=Customer" gives "Person", "=Person" gives "Person", and "Person" stays
        /// unchanged.
        /// </summary>
        public static string StripEqual( string s )
        {
            int i = s.IndexOf( '=' );
            if( i == 0 )
                return s.Substring( 1 );
            if( i > 0 )
                return s.Substring( 0, i );
            return s;
        }


        /// <summary>
        /// Copies each tagged value, trimmed, onto the element. FormerNames is comma text: each
        /// entry goes through StripEqual and the entries are joined again with ",".
        /// </summary>
        public static void GetTaggedValues( MemberInfo e, CustomAttributeCracker Attributes, UmlRtElement Element )
        {
            foreach( UmlTaggedValueAttribute a in Attributes.TaggedValues )
            {
                string value = a.Value.Trim();
                if( a.Tag == EcoTaggedValues.FormerNames.Tag )
                {
                    IList<string> names = CommaTextSupport.CommaTextToStringCollection( value );
                    List<string> newNames = new List<string>();
                    for( int j = 0; j < names.Count; j++ )
                        newNames.Add( StripEqual( names[j] ) );
                    value = EcoSupport.SeparateStringCollection( newNames, ",", "", "" );
                }
                Element.TaggedValueImpl.SetValue( a.Tag, value );
            }
        }


        /// <summary>
        /// Applies tagged values, the loopback index from UmlElement.Index, and visibility from the
        /// getter. This requires a UmlElement and a getter, since both are dereferenced.
        /// </summary>
        public static void ConvertStructuralFeature( PropertyInfo p, CustomAttributeCracker attributes, StructuralFeature member )
        {
            GetTaggedValues( p, attributes, member );
            member.LoopbackIndex = attributes.UmlElement.Index;
            // Passing true also returns a non-public getter. Public and private map directly;
            // every other access level, including internal, becomes Protected_.
            MethodInfo info1 = p.GetGetMethod( true );
            if( info1.IsPublic )
                member.Visibility = VisibilityKind.Public_;
            else if( info1.IsPrivate )
                member.Visibility = VisibilityKind.Private_;
            else
                member.Visibility = VisibilityKind.Protected_;
        }


        /// <summary>
        /// Returns the text after the last '.', so "Model.Owns" gives "Owns". A name without a dot
        /// is returned unchanged.
        /// </summary>
        private string UnqualifiedName( string name )
        {
            int i = name.LastIndexOf( '.' );
            if( i == -1 )
                return name;
            else
                return name.Substring( i + 1 );
        }

        /// <summary>
        /// Copies aggregation, changeability and multiplicity onto the end and binds it to its
        /// association. A Type value binds it now, at the given index or the first free end when
        /// Index is -1. A name is queued for DoConvert.
        /// </summary>
        private void ReadAssociationEndUmlAttributes( MemberInfo m, CustomAttributeCracker attributes, AssociationEndNormal associationEnd )
        {
            foreach( UmlMetaAttributeAttribute a in attributes.MetaAttributes )
            {
                if( a.Name == Attribute_aggregation )
                    associationEnd.Aggregation = (AggregationKind)a.Value;
                else if( a.Name == Attribute_changeability )
                    associationEnd.Changeability = (ChangeableKind)a.Value;
                else if( a.Name == Attribute_multiplicity )
                {
                    associationEnd.Multiplicity = MultiplicityImpl.GetMultiplicity( GetAsString( a.Value ) );
                }
                else if( a.Name == Attribute_association )
                {
                    if( a.Value is string || a.Value is char )
                        m_UnresolvedAssociationEnds.Add( new AssociationLink( UnqualifiedName( GetAsString( a.Value ) ), associationEnd, a.Index ) );
                    else
                    {
                        UmlAssociation link = GetEnsuredAssociation( a.Value as Type, new CustomAttributeCracker( a.Value as Type ) );
                        if( a.Index != -1 )
                            link.SetEnd( a.Index, associationEnd );
                        else
                            link.SetFirstFreeEnd( associationEnd );
                    }
                }
            }
        }

        /// <summary>
        /// A value that is not a string must be a boxed char, which becomes a one-character string.
        /// Any other value fails the unboxing cast.
        /// </summary>
        public static string GetAsString( object value )
        {
            if( value is string )
                return value as string;
            else
                return (char)value + "";
        }
        #endregion Private Methods (Structure)

        #region Private Methods (Conversion)

        /// <summary>
        /// Uses the EcoSpaceAttribute name when present, and "ECOModel" otherwise.
        /// </summary>
        public static string EnsuredModelName( EcoSpaceAttribute nameAttribute )
        {
            if( nameAttribute != null )
                return nameAttribute.Name;
            return "ECOModel";
        }

        /// <summary>
        /// Collects package types from EcoSpacePackageAttribute entries and from non-public
        /// instance fields named "IncludeEcoPackage_…" whose field type is a Package element. It
        /// copies the Eco space type's tagged values onto the type system, then converts the list.
        /// </summary>
        private void DoConvert( Type ecoSpaceType )
        {
            // Handle Packages
            List<Type> packs = new List<Type>();
            Attribute[] atts = Attribute.GetCustomAttributes( ecoSpaceType, typeof( EcoSpacePackageAttribute ) );
            foreach( Attribute x in atts )
                packs.Add( ( x as EcoSpacePackageAttribute ).Package );

            FieldInfo[] fs = ecoSpaceType.GetFields( BindingFlags.NonPublic | BindingFlags.Instance );
            foreach( FieldInfo fi in fs )
                if( fi.Name.StartsWith( "IncludeEcoPackage_" ) )
                {
                    CustomAttributeCracker ca = new CustomAttributeCracker( fi.FieldType );
                    if( ca.UmlElement != null && ca.UmlElement.MetaType == Meta_Package )
                        packs.Add( fi.FieldType );
                }

            GetTaggedValues( ecoSpaceType, new CustomAttributeCracker( ecoSpaceType ), m_EcoTypeSystem );

            DoConvert( packs, ecoSpaceType.FullName );
        }

        /// <summary>
        /// The main pipeline. It reads packages, then binds named ends, creates non-navigable ends,
        /// and links named association classes. It fills any missing association ends, checks that
        /// every class and association came from a package, and builds method signatures. Finally
        /// it finalizes the type system. This order matters: each step relies on the ones before
        /// it.
        /// </summary>
        private void DoConvert( IEnumerable<Type> packages, string ecospacename )
        {
            // All working state is recreated, so nothing from a previous conversion leaks into
            // this one.
            m_ClassByType = new Dictionary<Type, ClassData>();
            m_AssociationByType = new Dictionary<Type, UmlAssociation>();
            m_PackageAssociations = new List<Type>();
            m_UnresolvedAssociationEnds = new List<AssociationLink>();
            m_UnresolvedNonNaviagableAssociationEnds = new List<NonNavigableAssociationEndData>();
            m_UnresolvedAssociationClasses = new List<AssociationClassLink>();
            m_MethodsToScanForParameters = new List<Method>();
            foreach( Type x in packages )
                if( m_EcoTypeSystem.AllPackages.GetItemByName( x.Name ) == null )
                    m_EcoTypeSystem.AddToAllPackages( ReadPackage( x ) );
            // Only packages without a parent become top-level packages of the type system.
            foreach( IPackage p in m_EcoTypeSystem.AllPackages )
                if( p.Package == null )
                    m_EcoTypeSystem.AddPackage( p );
            foreach( AssociationLink x in m_UnresolvedAssociationEnds )
            {
                UmlAssociation association = m_EcoTypeSystem.Associations.GetItemByName( x.Association) as UmlAssociation;
                if( association == null )
                    throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sAssociationEndRefersToUnknownAssociation(x.AssociationEnd.Owner.Name, x.AssociationEnd.Name, x.Association) ) );
                // An explicit index of 0 or 1 is kept. Any other value fills end 0 if it is empty,
                // otherwise end 1, which overwrites whatever was there.
                if( x.Index == 0 || x.Index == 1 )
                    association.SetEnd( x.Index, x.AssociationEnd );
                else
                {
                    if( association[0] == null )
                        association.SetEnd( 0, x.AssociationEnd );
                    else
                        association.SetEnd( 1, x.AssociationEnd );
                }
            }
            // These ends take their class from an end that is already bound, so this step must
            // follow the binding of named ends above.
            foreach( NonNavigableAssociationEndData xx in m_UnresolvedNonNaviagableAssociationEnds )
                CreateNonnavigableAssociationEnd( xx.Type_, xx.EndAttributes, xx.Association );
            foreach( AssociationClassLink y in m_UnresolvedAssociationClasses )
            {
                UmlAssociation association = m_EcoTypeSystem.Associations.GetItemByName( y.Association) as UmlAssociation;
                if( association == null )
                    throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sClassRefersToUnknownAssociation( y.Class_.Name, y.Association  ) ) );
                association.AssociationClass = y.Class_;
                y.Class_.AssociationInfo = association;
            }
            // An association with only one end gets a synthesized opposite end: non-navigable,
            // many-valued, unordered, with no aggregation and no loopback index. Its name is built
            // from the existing end, so owner "Person" and end "Cars" give "Person__Cars". An
            // association with no ends throws.
            foreach( UmlAssociation a in m_EcoTypeSystem.AllAssociations )
            {
                for( int i = 0; i <= 1; i++ )
                {
                    AssociationEndNormal t = a[i];
                    AssociationEndNormal o = a[1 - i];
                    if( t == null )
                    {
                        if( o == null )
                            throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sAssociationHasNoEnds(a.Name)));
                        t = new AssociationEndNormal( o.Class_ as UmlClass, ( o.Owner.Name + "__" + o.Name ) );
                        t.Visibility = o.Visibility;
                        t.Multiplicity = MultiplicityImpl.Multi;
                        t.Ordering = OrderingKind.Unordered;
                        t.Aggregation = AggregationKind.None;
                        t.IsNavigable = false;
                        t.LoopbackIndex = -1;
                        a.SetEnd( i, t );
                    }
                }
            }
            // Any class that was reached only through a reference, not through a package's
            // ownedElement list, aborts the conversion.
            foreach( ClassData d in m_ClassByType.Values )
                if( !d.FoundInPackage )
                {
                    throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sClassNotInIncludedPackage(d.UmlClass.ObjectType.FullName, ecospacename)));
                }
            // The counts differ when some association was created but not declared in a package.
            // The package ones are removed, and the first remaining type is reported.
            if( m_PackageAssociations.Count != m_AssociationByType.Count )
            {
                foreach( Type t in m_PackageAssociations )
                    m_AssociationByType.Remove( t );
                foreach( Type t in m_AssociationByType.Keys )
                {
                    throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sAssociationNotInIncludedPackage(t.FullName, ecospacename)));
                }
            }

            // Signatures are built only now, once every class is in m_ClassByType, so parameters
            // of domain-class type resolve.
            foreach( Method m in m_MethodsToScanForParameters )
                BuildParameters( m );

            m_EcoTypeSystem.Ecoify();

            // State machines are read only for a browsable type system. Each class uses the name
            // of its first transport.
            if( m_EcoTypeSystem.IsBrowsable )
            {
                foreach( ClassData d in m_ClassByType.Values )
                    if( d.StateMachineTransports.Count > 0 )
                    {
                        StateMachineReader.Read( d.StateMachineTransports[0].Name, d.StateMachineTransports, d.UmlClass );
                    }
                m_EcoTypeSystem.PropagateStateMachines();
            }
            StdTypeConverterInstaller.Install( m_EcoTypeSystem );
        }

        /// <summary>
        /// Creates a non-navigable, many-valued, private end named after the nested type. Its class
        /// is the opposite class of whichever end is already bound. ReadAssociationEndUmlAttributes
        /// then binds it to its association through the association meta attribute. If neither end
        /// is bound, it throws.
        /// </summary>
        private void CreateNonnavigableAssociationEnd( Type t, CustomAttributeCracker endAttributes, UmlAssociation association )
        {
            UmlClass otherClass;
            if( association[0] != null )
                otherClass = association[0].ClassOfOppositeEnd as UmlClass;
            else if( association[1] != null )
                otherClass = association[1].ClassOfOppositeEnd as UmlClass;
            else
                throw new InvalidOperationException( string.Format( CultureInfo.CurrentCulture, InterfacesStringRes.sAssociationOnlyHasOneNonnavigableEnd(association.Name)) );
            if( otherClass == null )
                m_EcoTypeSystem.InitializationError( false, "Invalid unidirectional association. dangling reference?: {0}, id: {1}", association.Name, association.Id );
            else
            {
                AssociationEndNormal ae = new AssociationEndNormal( otherClass, t.Name );
                GetTaggedValues( t, endAttributes, ae );
                ae.Multiplicity = MultiplicityImpl.Multi;
                ReadAssociationEndUmlAttributes( t, endAttributes, ae );
                ae.IsNavigable = false;
                ae.Visibility = VisibilityKind.Private_;
                ae.LoopbackIndex = -1;
            }
        }


        /// <summary>
        /// Creates and caches an association named after the type. Tagged values are read only for
        /// a plain Association, because ConvertClass has already applied them for an association
        /// class.
        /// </summary>
        private UmlAssociation ConvertAssociation( Type a, CustomAttributeCracker attributes )
        {
            UmlAssociation association = new UmlAssociation( a.Name, m_EcoTypeSystem );
            if( attributes.UmlElement != null )
            {
                association.Id = attributes.UmlElement.Id;
            }
            if( attributes.UmlElement.MetaType == Meta_Association )
            {
                GetTaggedValues( a, attributes, association );
            }
            m_AssociationByType[a] = association;
            return association;
        }

        /// <summary>
        /// Builds a Method with its query flag, tagged values, optional OCL precondition and
        /// visibility, using the same public/private/otherwise-protected rule as properties. It is
        /// queued for BuildParameters.
        /// </summary>
        private void ConvertMethod( MethodInfo mi, CustomAttributeCracker attributes, UmlClass class_ )
        {
            Method m = new Method( class_, mi.Name );
            m.MethodInfo = mi;
            ReadMethodUmlAttributes( mi, attributes, m );
            GetTaggedValues( mi, attributes, m );
            ITaggedValue tv = m.TaggedValues.GetItemByTag( EcoTaggedValues.Precondition.Tag );
            if( !string.IsNullOrEmpty( tv.Value ) )
                m.Precondition = new OclExpression( tv.Value );
            if( mi.IsPublic )
                m.Visibility = VisibilityKind.Public_;
            else if( mi.IsPrivate )
                m.Visibility = VisibilityKind.Private_;
            else
                m.Visibility = VisibilityKind.Protected_;
            m_MethodsToScanForParameters.Add( m );
        }

        public static void ReadMethodUmlAttributes(MethodInfo mi, CustomAttributeCracker Attributes, Method Method)
        {
		    foreach (UmlMetaAttributeAttribute a in Attributes.MetaAttributes)
		    {
			    if (a.Name == Attribute_isQuery) 
                    Method.IsQuery = (bool)a.Value;
            }
        }
        private UmlClass GetClass( Type c, CustomAttributeCracker Attributes )
        {
            ClassData d = GetClassData( c, Attributes );
            if( d != null )
                return d.UmlClass;
            return null;
        }

        /// <summary>
        /// Maps a CLR type to an Eco classifier. ICollection&lt;T&gt; and IEnumerable&lt;T&gt; are
        /// unwrapped to T and turned into T's collection type, so IEnumerable&lt;Person&gt; gives
        /// Person's CollectionType. Converted classes come first, then valid attribute types.
        /// Anything else gives null.
        /// </summary>
        private IClassifier ResolveType( Type t )
        {
            IClassifier ic;
            bool isCollection;

            if( t.Name == "ICollection`1" || t.Name == "IEnumerable`1" )
            {
                isCollection = true;
                t = t.GetGenericArguments()[0];
            }
            else
                isCollection = false;

            if( m_ClassByType.TryGetValue( t,out ClassData d ) )
            {
                ic = d.UmlClass;
            }
            else
            {
                if( UmlRtSupport.IsValidEcoAttributeType( t ) )
                {
                    ic = m_EcoTypeSystem.GetEnsuredSimpleType( t );
                }
                else
                {
                    ic = null;
                }
            }
            if( ic != null && isCollection )
                ic = ic.CollectionType;

            return ic;
        }

        /// <summary>
        /// Adds one Parameter per CLR parameter and sets the return type. The method stays
        /// Eco-callable only if no parameter is out (such parameters are recorded as InOut) and
        /// every type resolves.
        /// </summary>
        private void BuildParameters( Method method )
        {
            Parameter p;
            MethodInfo mi;
            bool ok = true;
            mi = method.MethodInfo;

            foreach( ParameterInfo info in mi.GetParameters() )
            {
                p = new Parameter( info.Name );
                if( info.IsOut )
                {
                    ok = false;
                    p.Kind = ParameterDirectionKind.InOut;
                }
                else
                {
                    p.Kind = ParameterDirectionKind.In;
                }
                p.Type = ResolveType( info.ParameterType );
                if( p.Type == null )
                    ok = false;
                method.AddParameter( p );
            }
            if( mi.ReturnType != typeof( void ) )
            {
                method.ReturnType = ResolveType( mi.ReturnType );
                if( method.ReturnType == null )
                    ok = false;
            }
            method.IsEcoCallable = ok;
        }

        /// <summary>
        /// Each call starts a new type system. Exceptions from the conversion are reported as
        /// initialization errors, and the type system is returned even if it was only partly built.
        /// </summary>
        public EcoTypeSystem Convert( IEnumerable<Type> packages, string ecoSpaceName )
        {
            m_EcoTypeSystem = new EcoTypeSystem( ecoSpaceName );
            try
            {
                DoConvert( packages, ecoSpaceName );
            }
            catch( Exception e )
            {
                m_EcoTypeSystem.InitializationError( false, "Exception {0} thrown by ReflectionReader", e.ToString() );
            }
            return m_EcoTypeSystem;
        }
        /// <summary>
        /// Same as the package-list overload, but the model name comes from EcoSpaceAttribute and
        /// packages are found on the Eco space type.
        /// </summary>
        public EcoTypeSystem Convert( Type ecoSpaceType )
        {
            m_EcoTypeSystem = new EcoTypeSystem( EnsuredModelName( Attribute.GetCustomAttribute( ecoSpaceType, typeof( EcoSpaceAttribute ) ) as EcoSpaceAttribute ) );
            try
            {
                DoConvert( ecoSpaceType );
            }
            catch( Exception e )
            {
                m_EcoTypeSystem.InitializationError( false, "Exception {0} thrown by ReflectionReader", e.ToString() );
            }
            return m_EcoTypeSystem;
        }

        #endregion Private Methods (Conversion)
    }
}
