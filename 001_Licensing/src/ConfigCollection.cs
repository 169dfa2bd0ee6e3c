/*
 * Keeps an ordered list of AppResources entries and moves it between XML and a disk file, a file
 * in per-user isolated storage, a string, or an HTTP response. Names that start with a fixed
 * 9-character prefix are routed to isolated storage, where the directory part is replaced by a
 * hash from HashPath. Other names go to the file system. Loading clears the list, reads a flag
 * attribute, builds one entry per matching element and passes an optional settings node to extra.
 * Saving writes the same shape back. filePath records where the last successful load or save
 * happened and is the default target for later saves.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;

/// <summary>
/// The <strong>ConfigCollection</strong> class represents a collection of licenses related to the
/// product that this license is for.
/// </summary>
[Serializable]
[DefaultMember("Item")]
internal class ConfigCollection : CollectionBase, IDisposable, ICloneable {
    /// <summary>
    /// Holds either the prefixed storage name or a full disk path. It changes only after a load or
    /// save has completed without throwing.
    /// </summary>
    internal string filePath = null;
    /// <summary>
    /// Read from the root attribute on load and written back only when true, so a false value
    /// leaves no attribute in the output.
    /// </summary>
    bool exported;
    internal bool readOnly;
    /// <summary>
    /// Marked NonSerialized, so it is not carried through serialization, and Clone does not set it
    /// on the copy either.
    /// </summary>
    [NonSerialized]internal LicenseSigner owner = null;
    /// <summary>
    /// Filled from the settings node on load and written under its own element on save. Clone
    /// assigns it to the copy as is rather than rebuilding it.
    /// </summary>
    ExtraSettings extra = new ExtraSettings();

    /// <summary>
    /// Constructs a new empty license collection.
    /// </summary>
    public ConfigCollection() : base() {
    }

    /// <summary>
    /// Constructs a license collection by loading a license from the specified file.
    /// </summary>
    /// <param name="filename"></param>
    public ConfigCollection( string filename ) : this() {
        LoadFromFile( filename );
    }

    /// <summary>
    /// Constructs a license collection by loading a license from the specified file optionally
    /// using heuristics to find the best match for the file name.
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="useHeuristics"></param>
    public ConfigCollection( string filename, bool useHeuristics ) : this() {
        LoadWithFallback( filename, useHeuristics );
    }

    /// <summary>
    /// Disposes all the licenses in the collection.
    /// </summary>
    public void Dispose() {
        // Each entry is disposed before Clear empties the list, so entries taken from the
        // collection must not be used after this call.
        foreach ( AppResources lic in this ) {
            lic.Dispose();
        }
        Clear();
        GC.SuppressFinalize( this );
    }

    public bool IsReadOnly() {
        return readOnly;
    }

    public ExtraSettings GetExtra() {
        return extra;
    }

    public string GetFilePath() {
        return filePath;
    }

    public bool IsExported() {
        return exported;
    }

    public void SetExported( bool value ) {
        exported = value;
    }

    public AppResources GetItemAt( int Index ) {
        // The cast uses as, so an element that is not an AppResources comes back as null. An index
        // outside 0..Count-1 makes the list indexer throw.
        return List[Index] as AppResources;
    }

    public void SetItemAt( int Index, AppResources value ) {
        List[Index] = value;
    }

    public AppResources GetItemByKey( string key ) {
        // An unknown key yields -1 from IndexOfKey, so the list indexer throws here instead of
        // returning null.
        return GetItemAt( IndexOfKey( key ) );
    }

    public void SetItemByKey( string key, AppResources value ) {
        // The entry's own F() must equal the key, otherwise a ConfigException is thrown before the
        // list is touched.
        if ( value.F() != key ) throw new ConfigException( ResourceStrings.a( "ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓎᓛᓒᓊᓕᒯᓘᓛᒲᓗᓍᓎᓡᓎᓛ" ) );
        // Because IndexOfKey also matches serial numbers, a key equal to another entry's serial
        // number makes this replace that entry.
        int kndx = IndexOfKey( key );
        if ( kndx == -1 ) {
            AddItem( value );
        }
        else {
            SetItemAt( kndx, value );
        }
    }

    /// <summary>
    /// An entry matches on the tag, on the wildcard tag, or when it has no tags at all and
    /// getFileVersion() is at least AppResources.aol.
    /// </summary>
    public System.Collections.ICollection FindItemsByTag( string keyItem ) {
        // A new list is built on every call, and it is empty rather than null when nothing
        // qualifies.
        System.Collections.ArrayList list = new System.Collections.ArrayList();
        foreach ( AppResources lic in this ) {
            if ( lic.k().Contains( keyItem ) || lic.k().Contains( ResourceStrings.a( "ᒓ" ) ) ) {
                list.Add( lic );
            }
            else if ( lic.getFileVersion() >= AppResources.aol && lic.k().Count == 0 ) {
                list.Add( lic );
            }
        }
        return list;
    }

    /// <summary>
    /// Matches either F() or GetSerialNumber(), returning the first hit; -1 when nothing matches.
    /// </summary>
    public int IndexOfKey( string key ) {
        // Scans in list order, so when keys repeat, the lowest index wins. String == is ordinal
        // and case-sensitive, and a null key matches an entry whose F() or serial number is null.
        for ( int i = 0; i < Count; i++ ) {
            if ( GetItemAt( i ).F() == key || GetItemAt( i ).GetSerialNumber() == key ) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Gets the index of the specified license.
    /// </summary>
    /// <param name="license"></param>
    /// <returns></returns>
    public int IndexOfItem( AppResources license ) {
        return List.IndexOf( license );
    }

    /// <summary>
    /// Add a license.
    /// </summary>
    /// <param name="license"></param>
    public void AddItem( AppResources license ) {
        List.Add( license );
        // The entry is handed this collection through bk only after it is in the list. Of the
        // adding methods here only AddItem makes that call, and loading and Clone both go through
        // it.
        license.bk( this );
    }

    /// <summary>
    /// Inserts a license at the specified location.
    /// </summary>
    /// <param name="Index"></param>
    /// <param name="license"></param>
    public void InsertItem( int Index, AppResources license ) {
        List.Insert( Index, license );
    }

    public void RemoveItem( AppResources license ) {
        List.Remove( license );
    }

    public void CopyItemsTo( AppResources[] dest, int index ) {
        List.CopyTo( dest, index );
    }

    public bool ContainsItem( AppResources license ) {
        return List.Contains( license );
    }

    public void RemoveByKey( string key ) {
        int i = IndexOfKey( key );
        if ( i != -1 ) {
            // A key that matches nothing is ignored rather than reported.
            RemoveAt( i );
        }
    }

    /// <summary>
    /// Loads the specified file, first trying the matching copy in isolated storage
    /// if one exists there.
    /// </summary>
    /// <param name="filename">The filename to load.</param>
    /// <param name="useHeuristics">Whether to try isolated storage first.</param>
    public void LoadWithFallback( string filename, bool useHeuristics ) {
        // The heuristic applies only to names that do not already carry the storage prefix.
        // Prefixed names go straight to LoadFromFile below.
        if ( useHeuristics && !filename.StartsWith( ResourceStrings.a( "ᓒᓜᓘᓕᓊᓝᓎᓍᒣ" ) ) ) {
            // Storage directories are hashed from the full path, so a relative name and its
            // absolute form find the same stored copy.
            filename = Path.GetFullPath( filename );
            if ( StorageFileExists( filename ) ) {
                try {
                    // Any failure reading the stored copy is swallowed and control falls through
                    // to the disk load. That load's LoadFromStream clears whatever the failed
                    // attempt had added.
                    LoadFromFile( ResourceStrings.a( "ᓒᓜᓘᓕᓊᓝᓎᓍᒣ" ) + filename );
                    return;
                }
                catch {
                }
            }
        }
        LoadFromFile( filename );
    }

    /// <summary>
    /// Load a license from the specified file.
    /// </summary>
    /// <param name="filename"></param>
    public void LoadFromFile( string filename ) {
        try {
            // Substring(9) strips exactly the prefix's nine characters, leaving the plain path,
            // which ResolveStoragePath maps to its hashed-directory form.
            if ( filename.StartsWith( ResourceStrings.a( "ᓒᓜᓘᓕᓊᓝᓎᓍᒣ" ) ) ) {
                IsolatedStorageFileStream isos = null;
                try {
                    string f = ResolveStoragePath( filename.Substring( 9 ) );
                    IsolatedStorageFile s = GetStorage();
                    isos = new IsolatedStorageFileStream( f, FileMode.Open, FileAccess.Read, s );
                    LoadFromStream( isos );
                    // Keeps the prefixed form so that a later save goes back into storage.
                    filePath = filename;
                }
                finally {
                    if ( isos != null ) {
                        isos.Close();
                    }
                }
            }
            else {
                FileStream fs = new FileStream( filename, FileMode.Open, FileAccess.Read );
                try {
                    LoadFromStream( fs );
                }
                finally {
                    fs.Close();
                }
                // Set only after the stream was read, so a failed load leaves the previous path in
                // place.
                filePath = Path.GetFullPath( filename );
            }
        }
        catch ( Exception ex ) {
            // Every failure, including a missing file or malformed XML, is rethrown as
            // ConfigException with the inner exception attached and its message as a format
            // argument.
            throw new ConfigException( ResourceStrings.a( "ᒮᓈᒬᓘᓞᓕᓍᒷᓘᓝᒵᓘᓊᓍᒹᓊᓌᓔ" ), ex, new object[] { ex.Message } );
        }
    }

    /// <summary>
    /// Load a license from a stream.
    /// </summary>
    /// <param name="stream"></param>
    public void LoadFromStream( Stream stream ) {
        // Entries are cleared before parsing, so a parse failure leaves the collection empty.
        // extra is not cleared and keeps earlier settings unless the node is present.
        Clear();
        XmlDocument xdoc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the document are not fetched.
        xdoc.XmlResolver = null;
        xdoc.Load( stream );
        // The flag changes only when the attribute is present. XmlConvert.ToBoolean accepts true,
        // false, 1 or 0 and throws FormatException for anything else.
        if ( xdoc.DocumentElement.Attributes[ResourceStrings.a( "ᓜᓊᓟᓎᒽᓘᒼᓑᓊᓛᓎᓍ" )] != null ) {
            SetExported( XmlConvert.ToBoolean( xdoc.DocumentElement.Attributes[ResourceStrings.a( "ᓜᓊᓟᓎᒽᓘᒼᓑᓊᓛᓎᓍ" )].Value ) );
        }
        // Each matching child element becomes one entry through the AppResources(XmlNode)
        // constructor and AddItem.
        foreach ( XmlNode lnode in xdoc.DocumentElement.SelectNodes( ResourceStrings.a( "ᒵᓒᓌᓎᓗᓜᓎ" ) ) ) {
            AddItem( new AppResources( lnode ) );
        }
        {
            XmlNode slnode = xdoc.DocumentElement.SelectSingleNode( ResourceStrings.a( "ᒶᓎᓝᓊᒘᒿᓊᓕᓞᓎᓜ" ) );
            if ( slnode != null ) {
                GetExtra().c( slnode );
            }
        }
    }

    /// <summary>
    /// Save the license in the collection to the specified stream.
    /// </summary>
    /// <param name="stream"></param>
    public void SaveToStream( Stream stream ) {
        // UTF8Encoding(false) writes no byte-order mark. Closing the writer also closes the stream
        // passed in.
        StreamWriter sw = new StreamWriter( stream, new System.Text.UTF8Encoding( false ) );
        sw.Write( ToFormattedXml() );
        sw.Close();
    }

    /// <summary>
    /// Saves to the specified file.
    /// </summary>
    /// <param name="filename"></param>
    public void SaveToFile( string filename ) {
        SaveToFileWithFallback( filename, false );
    }

    /// <summary>
    /// Saves the file to the current file.
    /// </summary>
    public void SaveToCurrentFile() {
        SaveToFile( GetFilePath() );
    }

    /// <summary>
    /// Saves to the specified file, optionally allowing modifying of the location
    /// if the specified location can not be written to.
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="allowRewrite"></param>
    public void SaveToFileWithFallback( string filename, bool allowRewrite ) {
        // Only null triggers the default name. An empty string is passed on to the file system
        // calls as is.
        if ( filename == null ) {
            if ( GetFilePath() != null && GetFilePath().Length > 0 ) {
                filename = GetFilePath();
            }
            else if ( this.Count > 0 && GetItemAt( 0 ).F() != null && GetItemAt( 0 ).F().Length > 0 ) {
                // Example: with no current path and a first entry whose F() is "Widget", the file
                // is "Widget" plus a fixed extension in the application base directory.
                filename = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, GetItemAt( 0 ).F() + ResourceStrings.a( "ᒗᓕᓒᓌ" ) );
            }
            else {
                // With no entries, or a first entry with an empty F(), the name is built from
                // Guid.Empty formatted with a fixed specifier.
                filename = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, Guid.Empty.ToString( ResourceStrings.a( "ᒭ" ), System.Globalization.CultureInfo.InvariantCulture ) + ResourceStrings.a( "ᒗᓕᓒᓌ" ) );
            }
        }
        if ( filename.StartsWith( ResourceStrings.a( "ᓒᓜᓘᓕᓊᓝᓎᓍᒣ" ) ) ) {
            IsolatedStorageFileStream fs = null;
            try {
                string name = ResolveStoragePath( filename.Substring( 9 ) );
                IsolatedStorageFile s = GetStorage();
                // The hashed directory is created first, because opening the stream does not
                // create missing directories.
                s.CreateDirectory( HashPath( Path.GetDirectoryName( filename.Substring( 9 ) ) ) );
                // FileMode.Create overwrites any stored file already at that name.
                fs = new IsolatedStorageFileStream( name, FileMode.Create, FileAccess.Write, s );
                SaveToStream( fs );
                filePath = filename;
            }
            finally {
                if ( fs != null ) {
                    fs.Close();
                }
            }
        }
        else {
            try {
                FileStream fs = new FileStream( filename, FileMode.Create, FileAccess.Write );
                try {
                    SaveToStream( fs );
                }
                finally {
                    fs.Close();
                }
                filePath = Path.GetFullPath( filename );
            }
            catch {
                if ( allowRewrite ) {
                    // Before retrying in storage, an existing disk file the collection came from
                    // is recorded in extra under a fixed key, so that path is saved inside the
                    // stored copy.
                    if ( GetFilePath() != null && GetFilePath().Length > 0 && !GetFilePath().StartsWith( ResourceStrings.a( "ᓒᓜᓘᓕᓊᓝᓎᓍᒣ" ) ) && File.Exists( GetFilePath() ) ) {
                        GetExtra()[ResourceStrings.a( "ᒸᓛᓒᓐᓒᓗᓊᓕᒵᓘᓌᓊᓝᓒᓘᓗ" )] = GetFilePath();
                    }
                    // The retry passes false, so a failing storage save throws instead of
                    // recursing again.
                    SaveToFileWithFallback( ResourceStrings.a( "ᓒᓜᓘᓕᓊᓝᓎᓍᒣ" ) + filename, false );
                }
                else {
                    // Without allowRewrite the original exception propagates unchanged, with its
                    // stack.
                    throw;
                }
            }
        }
    }

    public void Save( bool allowRewrite ) {
        // A null current path falls back to the default naming in SaveToFileWithFallback.
        SaveToFileWithFallback( GetFilePath(), allowRewrite );
    }

    public string ToXml() {
        XmlDocument xdoc = new XmlDocument();
        XmlNode xnode = xdoc.CreateElement( ResourceStrings.a( "ᒵᓒᓌᓎᓗᓜᓎᓜ" ) );
        xdoc.PreserveWhitespace = true;
        if ( IsExported() ) {
            XmlAttribute xatt = xdoc.CreateAttribute( ResourceStrings.a( "ᓜᓊᓟᓎᒽᓘᒼᓑᓊᓛᓎᓍ" ) );
            xatt.Value = ResourceStrings.a( "ᓝᓛᓞᓎ" );
            xnode.Attributes.Append( xatt );
        }
        // The declaration must be the document's first node, so it is appended before the root
        // element. The reverse order makes XmlDocument throw.
        xdoc.AppendChild( xdoc.CreateXmlDeclaration( ResourceStrings.a( "ᒚᒗᒙ" ), ResourceStrings.a( "ᒾᒽᒯᒖᒡ" ), null ) );
        foreach ( AppResources lic in this ) {
            // Each entry serializes itself into the root element through bh.
            lic.bh( xnode );
        }
        {
            XmlNode sxn = xdoc.CreateElement( ResourceStrings.a( "ᒶᓎᓝᓊ" ) );
            GetExtra().b( sxn );
            // The settings element is attached only when its first child, written by b, has
            // content, so empty settings leave no element.
            if ( sxn.ChildNodes[0].HasChildNodes ) {
                xnode.AppendChild( sxn );
            }
            xdoc.AppendChild( xnode );
            // OuterXml returns the markup without the indentation that ToFormattedXml adds.
            return xdoc.OuterXml;
        }
    }

    /// <summary>
    /// Builds the same document as ToXml, then re-serializes it with indentation.
    /// </summary>
    public string ToFormattedXml() {
        XmlDocument xdoc = new XmlDocument();
        XmlNode xnode = xdoc.CreateElement( ResourceStrings.a( "ᒵᓒᓌᓎᓗᓜᓎᓜ" ) );
        xdoc.PreserveWhitespace = true;
        if ( IsExported() ) {
            XmlAttribute xatt = xdoc.CreateAttribute( ResourceStrings.a( "ᓜᓊᓟᓎᒽᓘᒼᓑᓊᓛᓎᓍ" ) );
            xatt.Value = ResourceStrings.a( "ᓝᓛᓞᓎ" );
            xnode.Attributes.Append( xatt );
        }
        xdoc.AppendChild( xdoc.CreateXmlDeclaration( ResourceStrings.a( "ᒚᒗᒙ" ), ResourceStrings.a( "ᒾᒽᒯᒖᒡ" ), null ) );
        foreach ( AppResources lic in this ) {
            lic.bh( xnode );
        }
        {
            XmlNode sxn = xdoc.CreateElement( ResourceStrings.a( "ᒶᓎᓝᓊ" ) );
            GetExtra().b( sxn );
            if ( sxn.ChildNodes[0].HasChildNodes ) {
                xnode.AppendChild( sxn );
            }
            xdoc.AppendChild( xnode );
            {
                MemoryStream sms = new MemoryStream();
                {
                    {
                        byte[] sms2;
                        try {
                            XmlTextWriter xtr = new XmlTextWriter( sms, new System.Text.UTF8Encoding( false ) );
                            xtr.Formatting = Formatting.Indented;
                            // One tab per nesting level.
                            xtr.Indentation = 1;
                            xtr.IndentChar = '\t';
                            xdoc.Save( xtr );
                            // Flush pushes the writer's buffered output into the memory stream
                            // before ToArray copies the bytes.
                            xtr.Flush();
                            sms2 = sms.ToArray();
                        }
                        finally {
                            sms.Close();
                        }
                        // The bytes are decoded with the same BOM-less UTF-8 encoding they were
                        // written with, so the string begins with the declaration and no mark.
                        return new System.Text.UTF8Encoding( false ).GetString( sms2 );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Load from a XML string.
    /// </summary>
    /// <param name="xml"></param>
    public void LoadFromXml( string xml ) {
        XmlDocument xdoc = new XmlDocument();
        xdoc.XmlResolver = null;
        xdoc.LoadXml( xml );
        // Unlike LoadFromStream, the flag is read before Clear. LoadXml throws on bad input before
        // Clear runs, so a parse failure leaves the list untouched.
        if ( xdoc.DocumentElement.Attributes[ResourceStrings.a( "ᓜᓊᓟᓎᒽᓘᒼᓑᓊᓛᓎᓍ" )] != null ) {
            SetExported( XmlConvert.ToBoolean( xdoc.DocumentElement.Attributes[ResourceStrings.a( "ᓜᓊᓟᓎᒽᓘᒼᓑᓊᓛᓎᓍ" )].Value ) );
        }
        Clear();
        foreach ( XmlNode lnode in xdoc.DocumentElement.SelectNodes( ResourceStrings.a( "ᒵᓒᓌᓎᓗᓜᓎ" ) ) ) {
            AddItem( new AppResources( lnode ) );
        }
        {
            XmlNode slnode = xdoc.DocumentElement.SelectSingleNode( ResourceStrings.a( "ᒶᓎᓝᓊᒘᒿᓊᓕᓞᓎᓜ" ) );
            if ( slnode != null ) {
                GetExtra().c( slnode );
            }
            {
                AppResources cv;
                // If no entry elements were found but the raw text still contains the entry
                // element name, the whole string is given to a new entry's bi and added as a
                // single entry.
                if ( Count == 0 && xml.IndexOf( ResourceStrings.a( "ᒵᓒᓌᓎᓗᓜᓎ" ) ) > -1 ) {
                    cv = new AppResources();
                    cv.bi( xml );
                    AddItem( cv );
                }
            }
        }
    }

    /// <summary>
    /// Emits an HTTP response with the current object state.
    /// </summary>
    /// <param name="filename">The file name to send.</param>
    /// <param name="suppressHeader">Suppress sending the header with the file name.</param>
    public void WriteToHttpResponse( string filename, bool suppressHeader ) {
        // HttpContext.Current must be non-null. Clearing below only affects buffered output, so an
        // unbuffered response is refused with a ConfigException.
        if ( !HttpContext.Current.Response.BufferOutput ) {
            throw new ConfigException( ResourceStrings.a( "ᒮᓈᒻᓎᓜᓙᓘᓗᓜᓎᒶᓞᓜᓝᒫᓎᒫᓞᓏᓏᓎᓛᓎᓍ" ) );
        }
        // Discards anything already buffered so that only the XML is sent.
        HttpContext.Current.Response.Clear();
        // The content type depends on whether the browser name contains a fixed string.
        if ( HttpContext.Current.Request.Browser.Browser.IndexOf( ResourceStrings.a( "ᒶᒼᒲᒮ" ) ) > -1 ) {
            HttpContext.Current.Response.ContentType = ResourceStrings.a( "ᓊᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗᒘᓖᓜᒖᓍᓘᓠᓗᓕᓘᓊᓍ" );
        }
        else {
            HttpContext.Current.Response.ContentType = ResourceStrings.a( "ᓊᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗᒘᓘᓌᓝᓎᓝᒖᓜᓝᓛᓎᓊᓖ" );
        }
        if ( !suppressHeader ) {
            // The file name is formatted into the header with the invariant culture.
            HttpContext.Current.Response.AppendHeader( ResourceStrings.a( "ᒬᓘᓗᓝᓎᓗᓝᒖᓍᓒᓜᓙᓘᓜᓒᓝᓒᓘᓗ" ), string.Format( System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.a( "ᓊᓝᓝᓊᓌᓑᓖᓎᓗᓝᒤᓏᓒᓕᓎᓗᓊᓖᓎᒦᒋᓤᒙᓦᒋ" ), filename ) );
        }
        HttpContext.Current.Response.Write( ToFormattedXml() );
    }

    /// <summary>
    /// Emits an HTTP response with the current object state.
    /// </summary>
    /// <param name="filename">The file name to send.</param>
    public void WriteToHttpResponseAs( string filename ) {
        WriteToHttpResponse( filename, false );
    }

    /// <summary>
    /// Emits an HTTP response with the current object state, named after the current file.
    /// </summary>
    public void WriteToHttpResponseDefault() {
        // Uses a fixed name when no path is known. Otherwise only the file-name part of the stored
        // path is sent.
        WriteToHttpResponse( ( ( GetFilePath() == null || GetFilePath().Length == 0 ) ? ResourceStrings.a( "ᒵᓒᓌᓎᓗᓜᓎᒗᓕᓒᓌ" ) : Path.GetFileName( GetFilePath() ) ), false );
    }

    internal static string HashPath( string path ) {
        // Null or empty directories share one fixed hash, so all such files land in the same
        // storage directory.
        if ( path == null || path.Length == 0 ) {
            int hcd = LicenseBase.UnsignedHash( ResourceStrings.a( "" ) );
            int gfd = hcd.GetHashCode();
            return gfd.ToString( ResourceStrings.a( "ᓁ" ), System.Globalization.CultureInfo.InvariantCulture );
        }
        // The path is lowercased with the invariant culture and made absolute before hashing. So
        // "C:\Data", "c:\data" and, from C:\, the relative "data" all give the same directory
        // name.
        return ( LicenseBase.UnsignedHash( Path.GetFullPath( path.ToLower( System.Globalization.CultureInfo.InvariantCulture ) ) ) ).ToString( ResourceStrings.a( "ᓁ" ), System.Globalization.CultureInfo.InvariantCulture );
    }

    internal static string ResolveStoragePath( string filename ) {
        // Example: "C:\Apps\cfg.xml" becomes HashPath("C:\Apps") combined with "cfg.xml", so the
        // storage layout is only one level deep.
        return ( Path.Combine( HashPath( Path.GetDirectoryName( filename ) ), Path.GetFileName( filename ) ) );
    }

    internal static bool StorageFileExists( string fullPath ) {
        try {
            // The hashed directory is checked first. Any exception, including one from opening the
            // store, reports false.
            if ( !StorageDirectoryExists( Path.GetDirectoryName( fullPath ) ) ) {
                return false;
            }
            IsolatedStorageFile isf = GetStorage();
            // The resolved path is used as a search pattern, so one or more returned names means
            // the file is there.
            return isf.GetFileNames( ResolveStoragePath( fullPath ) ).Length > 0;
        }
        catch { return false; }
    }

    internal static bool StorageDirectoryExists( string path ) {
        try {
            IsolatedStorageFile isf = GetStorage();
            return isf.GetDirectoryNames( HashPath( path ) ).Length > 0;
        }
        catch { return false; }
    }

    internal static IsolatedStorageFile GetStorage() {
        IsolatedStorageFile isf = null;
        try {
            isf = IsolatedStorageFile.GetUserStoreForAssembly();
            // Because the probe runs inside the try, a store that opens but cannot be listed also
            // falls back to the domain store. The choice is made again on every call.
            isf.GetDirectoryNames( ResourceStrings.a( "ᒓᒗᓝᓎᓜᓝ" ) ); // force an exception if we can't use assembly stores.
        }
        catch {
            isf = IsolatedStorageFile.GetUserStoreForDomain();
        }
        return isf;
    }

    public object Clone() {
        ConfigCollection ret = new ConfigCollection();
        // The flags, the path and extra carry over to the copy, but owner does not.
        ret.readOnly = readOnly;
        ret.filePath = filePath;
        ret.extra = extra;
        ret.exported = exported;
        AppResources item;
        foreach ( AppResources lic in this ) {
            item = new AppResources();
            // Each entry is rebuilt from GetLicenseFile() through bi and added with AddItem. The
            // copy's entries are new objects bound to the copy.
            item.bi( lic.GetLicenseFile() );
            ret.AddItem( item );
        }
        return ret;
    }
}
