/*
 * Prepares an assembly for licensing. The constructor locates the input file and then takes one of
 * two paths: in copy-only mode it loads the assembly and its dependent modules where they are;
 * otherwise it copies the assembly, its dependent modules and its resources into a separate target
 * directory, adds a manifest entry and reads the assembly identity from the copied main module.
 * Dependent modules are kept in LoadedFiles, keyed case-insensitively by the names the main module
 * lists. FindFile and TryResolveType search that table together with MainModule, and the execution
 * subclass writes the main module back to the target directory on Save.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml.XPath;

internal class LicensedAssembly
{
	/// <summary>
	/// Set once by the constructor. When true, Manifest, Identity, Navigator and TargetDirectory
	/// are never assigned and stay null.
	/// </summary>
	protected bool copyOnly = false;

	LicenseState context;
	internal LicenseState Context
	{
		get
		{
			return context;
		}
		set
		{
			context = value;
		}
	}

	internal Demeanor.Reporting.Assembly Manifest;

	AssemblyCache cache = new AssemblyCache( false );
	internal AssemblyCache Cache
	{
		get
		{
			return cache;
		}
		set
		{
			cache = value;
		}
	}

	LicensedFile mainModule;
	internal LicensedFile MainModule
	{
		get
		{
			return mainModule;
		}
		set
		{
			mainModule = value;
		}
	}

	XPathNavigator navigator;
	internal XPathNavigator Navigator
	{
		get
		{
			return navigator;
		}
	}

	AssemblyName identity;
	internal AssemblyName Identity
	{
		get
		{
			return identity;
		}
		set
		{
			identity = value;
		}
	}

	Licensor licensor;
	internal Licensor Licensor
	{
		get
		{
			return licensor;
		}
	}

	Hashtable satellites;
	internal Hashtable Satellites
	{
		get
		{
			return satellites;
		}
	}

	bool gadgetMode;
	internal bool GadgetMode
	{
		get
		{
			return gadgetMode;
		}
	}

	readonly string sourceDirectory;
	internal string SourceDirectory
	{
		get
		{
			return sourceDirectory;
		}
	}

	readonly string fileName;
	internal string FileName
	{
		get
		{
			return fileName;
		}
	}

	readonly string targetDirectory;
	internal string TargetDirectory
	{
		get
		{
			return targetDirectory;
		}
	}

	internal bool CopyOnly
	{
		get
		{
			return copyOnly;
		}
	}

	/// <summary>
	/// Hashtable.Add throws ArgumentException on a duplicate key. A dependency listed twice, even
	/// with names differing only in case, therefore fails the whole load.
	/// </summary>
	internal Hashtable LoadedFiles = new Hashtable( StringComparer.InvariantCultureIgnoreCase );

	internal LicensedAssembly( Licensor licensor, AssemblyRef reference, string targetDirectory, bool gadgetMode, Hashtable satellites, bool copyOnly )
	{
		this.licensor = licensor;
		this.satellites = satellites;
		this.gadgetMode = gadgetMode;
		this.copyOnly = copyOnly;

		// GetFileInfo throws FileLookupException for a missing or malformed path, so no later step
		// runs on a bad input.
		FileInfo fileInfo = GetFileInfo( reference.c );
		this.fileName = Path.GetFileName( fileInfo.FullName );
		this.sourceDirectory = Path.GetDirectoryName( fileInfo.FullName );

		if( this.copyOnly )
		{
			this.CollectDependencies( fileInfo );
		}
		else
		{
			// The manifest joins the shared report before any file is copied. A failure during
			// InstallFiles leaves that entry in the report without a FullName.
			Manifest = new Demeanor.Reporting.Assembly();
			Manifest.Modules = new System.Collections.ArrayList();
			ReportingContext.bmx.Assemblies.Add( Manifest );

			DirectoryInfo dirInfo = new DirectoryInfo( targetDirectory );
			this.targetDirectory = targetDirectory;

			// This compares the path strings lowercased, not resolved locations. For example,
			// "C:\Out" and "c:\out" match and are rejected, which keeps the copy from overwriting
			// its own source.
			if( SourceDirectory.ToLower() == this.targetDirectory.ToLower() )
			{
				throw new SameDirectoryException( ResourceStrings.a( "ᒸᓞᓝᓙᓞᓝᒉᓍᓒᓛᓎᓌᓝᓘᓛᓢᒉᓖᓞᓜᓝᒉᓗᓘᓝᒉᓋᓎᒉᓝᓑᓎᒉᓜᓊᓖᓎᒉᓊᓜᒉᓝᓑᓎᒉᓒᓗᓙᓞᓝᒉᓍᓒᓛᓎᓌᓝᓘᓛᓢ" ) );
			}

			InstallFiles( fileInfo, dirInfo );

			// MainModule is assigned inside InstallFiles, so the identity can only be read after
			// that call.
			Identity = MainModule.a();

			Manifest.FullName = Identity.FullName;
			navigator = NavigatorFactory.a( ReportingContext.bmz, Identity.Name );
		}
	}

	/// <summary>
	/// Copies a file to the given path, creating the target directory when needed.
	/// </summary>
	internal static FileInfo CopyFile( FileInfo source, string targetFile )
	{
		try
		{
			string targetDir = Path.GetDirectoryName( targetFile );
			Directory.CreateDirectory( targetDir );
			source.CopyTo( targetFile, true );
			return new FileInfo( targetFile );
		}
		catch( System.Security.SecurityException se )
		{
			string message = string.Format( ResourceStrings.a( "ᒲᓗᓜᓞᓏᓏᓒᓌᓒᓎᓗᓝᒉᓙᓎᓛᓖᓒᓜᓜᓒᓘᓗᒉᓝᓘᒉᓌᓛᓎᓊᓝᓎᒉᓝᓑᓎᒉᓘᓞᓝᓙᓞᓝᒉᓏᓒᓕᓎᒣᒉᓤᒙᓦ" ), targetFile );
			throw new FileCopyException( message, se );
		}
		catch( ArgumentNullException ane )
		{
			string message = ResourceStrings.a( "ᒽᓑᓎᒉᓏᓒᓕᓎᒉᓗᓊᓖᓎᒉᓒᓜᒉᓗᓞᓕᓕ" );
			throw new FileCopyException( message, ane );
		}
		catch( UnauthorizedAccessException ue )
		{
			throw new FileCopyException( ue.Message, ue );
		}
		catch( PathTooLongException pe )
		{
			throw new FileCopyException( ResourceStrings.a( "ᒽᓑᓎᒉᓕᓎᓗᓐᓝᓑᒉᓘᓏᒉᓝᓑᓎᒉᓜᓘᓞᓛᓌᓎᒉᓘᓛᒉᓍᓎᓜᓝᓒᓗᓊᓝᓒᓘᓗᒉᓙᓊᓝᓑᒉᓏᓘᓛᒉᓖᓘᓍᓞᓕᓎᒉ" ) + targetFile + ResourceStrings.a( "ᒉᓎᓡᓌᓎᓎᓍᓜᒉᓝᓑᓎᒉᓜᓢᓜᓝᓎᓖᒖᓍᓎᓏᓒᓗᓎᓍᒉᓖᓊᓡᓒᓖᓞᓖᒉᓕᓎᓗᓐᓝᓑᒗ" ), pe );
		}
		catch( NotSupportedException ne )
		{
			throw new FileCopyException( ResourceStrings.a( "ᒽᓑᓎᒉᓖᓘᓍᓞᓕᓎᒉᓏᓒᓕᓎᒉᓗᓊᓖᓎᒉᓒᓜᒉᓒᓗᓟᓊᓕᓒᓍᒣᒉ" ) + targetFile, ne );
		}
		catch( ArgumentException ae )
		{
			throw new FileCopyException( ResourceStrings.a( "ᒽᓑᓎᒉᓏᓒᓕᓎᒉᓗᓊᓖᓎᒉᓒᓜᒉᓒᓗᓟᓊᓕᓒᓍᒉᒑ" ) + targetFile + ResourceStrings.a( "ᒒ" ), ae );
		}
		catch( IOException ioe )
		{
			throw new FileCopyException( ioe.Message, ioe );
		}
	}

	/// <summary>
	/// Copies the assembly, its dependent modules and its resources to the target
	/// directory.
	/// </summary>
	internal void InstallFiles( FileInfo fileInfo, DirectoryInfo targetDir )
	{
		// The copy keeps the source file name; only the directory changes.
		string targetFileName = fileInfo.Name;          
        string targetFile = Path.Combine( targetDir.FullName, targetFileName );

		Directory.CreateDirectory( targetDir.FullName );
		// The target directory is created before this check, so it can exist even when the input
		// file does not.
		if( !fileInfo.Exists )
		{
            string message = string.Format( ResourceStrings.a( "ᒪᓜᓜᓎᓖᓋᓕᓢᒉᓤᒙᓦᒉᓗᓘᓝᒉᓏᓘᓞᓗᓍ" ), fileInfo.Name );
            throw new MissingFileException( message );
		}
		
        FileInfo fiNewAssemblyFile = CopyFile( fileInfo, targetFile );
		// Only the ReadOnly bit is cleared and other bits are kept; for example, ReadOnly|Archive
		// becomes Archive. This lets the copied file be written again later, as Save does.
		FileAttributes attr = fiNewAssemblyFile.Attributes;
		if( ( attr & FileAttributes.ReadOnly ) != 0 )
		{
			attr &= ~FileAttributes.ReadOnly;
			fiNewAssemblyFile.Attributes = attr;
		}

		MainModule = new LicensedFile( this, fiNewAssemblyFile );

		// Dependency names are relative to the source directory. A missing one aborts with
		// MissingFileException, and files already copied stay in the target directory.
		string[] dependencies = this.MainModule.bps();
		foreach( string dependency in dependencies )
		{
			string sourceDependency = Path.Combine( sourceDirectory, dependency );
            FileInfo fiSourceDependency = new FileInfo( sourceDependency );
            if( !fiSourceDependency.Exists )
            {
                string message = string.Format( ResourceStrings.a( "ᒭᓎᓙᓎᓗᓍᓎᓗᓝᒉᓖᓘᓍᓞᓕᓎᒉᓤᒙᓦᒉᓘᓏᒉᓊᓜᓜᓎᓖᓋᓕᓢᒉᓤᒚᓦᒉᓗᓘᓝᒉᓏᓘᓞᓗᓍ" ), fiSourceDependency.Name, fileInfo.Name );
                throw new MissingFileException( message );
            }

            string targetDependency = Path.Combine( targetDirectory, dependency );
			FileInfo fiNewDependencyFile = CopyFile( fiSourceDependency, targetDependency );
			if( fiNewDependencyFile != null )
			{
				LicensedFile dependencyFile = new LicensedFile( this, fiNewDependencyFile );
				LoadedFiles.Add( dependency, dependencyFile );
			}
        }

		// Unlike dependencies, a missing resource only produces a warning on standard error and
		// processing continues. Resources are copied but never tracked in LoadedFiles.
		string[] resources = this.MainModule.bpu();
		foreach( string resource in resources )
		{
			string sourceResource = Path.Combine( sourceDirectory, resource );
			FileInfo fiSourceResource = new FileInfo( sourceResource );
			if( !fiSourceResource.Exists )
			{
				Console.Error.WriteLine( ResourceStrings.a( "ᓀᓊᓛᓗᓒᓗᓐᒣᒉᒵᓒᓗᓔᓎᓍᒉᓛᓎᓜᓘᓞᓛᓌᓎᒉᒐᓤᒙᓦᒐᒉᓘᓏᒉᓖᓘᓍᓞᓕᓎᒉᒐᓤᒚᓦᒐᒉᓗᓘᓝᒉᓏᓘᓞᓗᓍᒗ" ), fiSourceResource.Name, fileInfo.Name );
			}
			else
			{
				string targetResource = Path.Combine( targetDirectory, resource );
				CopyFile( fiSourceResource, targetResource );
			}
		}
	}

	/// <summary>
	/// Loads the assembly and its dependent modules from where they are, without copying.
	/// </summary>
	internal void CollectDependencies( FileInfo fileInfo )
	{
		// The third argument marks files that are loaded in place. Nothing is copied and resources
		// are not looked at.
		MainModule = new LicensedFile( this, fileInfo, true );

		string[] dependencies = this.MainModule.bps();
		foreach( string dependency in dependencies )
		{
			string sourceDependency = Path.Combine( sourceDirectory, dependency );
			FileInfo fiSourceDependency = new FileInfo( sourceDependency );
			if( !fiSourceDependency.Exists )
			{
				string message = string.Format( ResourceStrings.a( "ᒭᓎᓙᓎᓗᓍᓎᓗᓝᒉᓖᓘᓍᓞᓕᓎᒉᓤᒙᓦᒉᓘᓏᒉᓊᓜᓜᓎᓖᓋᓕᓢᒉᓤᒚᓦᒉᓗᓘᓝᒉᓏᓘᓞᓗᓍ" ), fiSourceDependency.Name, fileInfo.Name );
				throw new MissingFileException( message );
			}

			LicensedFile dependencyFile = new LicensedFile( this, fiSourceDependency, true );
			LoadedFiles.Add( dependency, dependencyFile );
		}
	}

	/// <summary>
	/// Retrieves the file passed into the constructor.
	/// </summary>
	/// <param name="packageFile"></param>
	/// <returns></returns>
	static FileInfo GetFileInfo( string packageFile )
	{
		try
		{
            FileInfo fileInfo = new FileInfo( packageFile );

            if( !fileInfo.Exists )
            {
                throw new FileLookupException( ResourceStrings.a( "ᒶᓘᓍᓞᓕᓎᒉᒑ" ) + packageFile + ResourceStrings.a( "ᒒᒉᓍᓘᓎᓜᒉᓗᓘᓝᒉᓎᓡᓒᓜᓝ" ) );
            }

            return fileInfo;
        }
        catch( ArgumentNullException ane )
        {
            throw new FileLookupException( ResourceStrings.a( "ᒲᓗᓟᓊᓕᓒᓍᒉᓏᓒᓕᓎᒉᓗᓊᓖᓎᒉᒑᓗᓞᓕᓕᒉᓛᓎᓏᓎᓛᓎᓗᓌᓎᒒ" ), ane );
        }
		catch( System.Security.SecurityException se )
		{
            throw new FileLookupException( ResourceStrings.a( "ᒭᓎᓗᓒᓎᓍᒉᓙᓎᓛᓖᓒᓜᓜᓒᓘᓗᒉᓝᓘᒉᓛᓎᓊᓍᒉ" ) + packageFile, se );
		}
		catch( ArgumentException ae )
		{
            throw new FileLookupException( ResourceStrings.a( "ᒲᓗᓟᓊᓕᓒᓍᒉᓏᓒᓕᓎᒉᓗᓊᓖᓎᒉᒑ" ) + packageFile + ResourceStrings.a( "ᒒ" ), ae );
		}
		catch( UnauthorizedAccessException ue )
		{
		    throw new FileLookupException( ResourceStrings.a( "ᒪᓌᓌᓎᓜᓜᒉᓍᓎᓗᓒᓎᓍᒉᒑ" ) + packageFile + ResourceStrings.a( "ᒒ" ), ue );
		}
		catch( PathTooLongException pe )
		{
			throw new FileLookupException( ResourceStrings.a( "ᒯᓒᓕᓎᒉᓗᓊᓖᓎᒉᒑ" ) + packageFile + ResourceStrings.a( "ᒒᒉᓒᓜᒉᓝᓘᓘᒉᓕᓘᓗᓐ" ), pe );
		}
		catch( NotSupportedException ne )
		{
            throw new FileLookupException( ResourceStrings.a( "ᒲᓗᓟᓊᓕᓒᓍᒉᓏᓒᓕᓎᒉᓗᓊᓖᓎᒉᒑ" ) + packageFile + ResourceStrings.a( "ᒒ" ), ne );
		}
	}

    /// <summary>
    /// Looks in LoadedFiles first, where case is ignored. Only then does it compare the main
    /// module's name, and that comparison is exact and case-sensitive. Returns null when neither
    /// matches.
    /// </summary>
    internal LicensedFile FindFile( string name )
    {
        LicensedFile file = (LicensedFile) LoadedFiles[name];
        if( file == null && mainModule.b() == name )
            file = mainModule;
        return file;
    }

	internal AssemblyResolver ResolveAssembly( AssemblyName name )
	{
		return licensor.a( name );
    }

	/// <summary>
	/// Tries the main module first, then each dependent module in Hashtable enumeration order,
	/// which is unspecified, and stops at the first hit. When nothing matches, dist and release
	/// hold whatever the last attempt set.
	/// </summary>
	internal bool TryResolveType( string publicKey, out DataReader dist, out uint release )
	{
		bool found = this.MainModule.a( publicKey, out dist, out release );
		if( !found )
		{
			LicensedFile obj = null;
			foreach( DictionaryEntry de in LoadedFiles )
			{
				obj = (LicensedFile) de.Value;
				found = obj.a( publicKey, out dist, out release );
				if( found )
					break;
			}
		}
		return found;
	}
}

internal class AppDomainPackageInfoForExecution : LicensedAssembly
{
	AssemblyResolver resolver;

	/// <summary>
	/// The base constructor has already copied or loaded every file before the resolver is stored.
	/// </summary>
	internal AppDomainPackageInfoForExecution( Licensor licensor, AssemblyResolver resolver, AssemblyRef reference, string targetDirectory, bool gadgetMode, Hashtable satellites, bool copyOnly ) : base( licensor, reference, targetDirectory, gadgetMode, satellites, copyOnly )
	{
		this.resolver = resolver;
	}

	/// <summary>
	/// Needs an instance built without copy-only mode, since TargetDirectory is only set on that
	/// path. Writes the main module back over its copy in the target directory.
	/// </summary>
	internal void Save( bool clear )
	{
		string fileName = Path.Combine( TargetDirectory, FileName );
		MainModule.a( clear, fileName );
	}
}
