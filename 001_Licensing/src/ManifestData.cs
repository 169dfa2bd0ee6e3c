/*
 * Parses a resource directory byte block into directory records and resource entries, records
 * whether any of them needs a fixup, and writes them back in the same layout. The constructor
 * reads the block in order: a leading ushort, then one ResolutionScope per directory described by
 * a metadata blob, then a ushort count followed by that many NameResolver entries.
 * ComputeFixupFlags and UpdateFlags can only raise CanEditActivations, and ToBytes writes the
 * records in the order they were read.
 */
using System.IO;

internal sealed class ManifestData
{

	DataReader imageNTHeaders = null;

	DataReader dataFile;

	uint dataDirOffset;

	private ResolutionScope[] imageDirs;

	ushort numResourceTypes;

	NameResolver[] resourceEntries;
	/// <summary>
	/// Starts false, and ComputeFixupFlags or UpdateFlags can only set it to true, never clear it.
	/// </summary>
	bool canEditActivations = false;


	internal bool CanEditActivations
	{
		get { return canEditActivations; }
	}

	internal ResolutionScope[] ImageDirs
	{
		get { return imageDirs; }
	}
	internal NameResolver[] ResourceEntries
	{
		get { return resourceEntries; }
	}
	internal int ResourceEntryCount
	{
		get { return resourceEntries.Length; }
	}

	internal ManifestData(DataReader ntHeader, DataReader dataFile, uint dataDirOffset, byte[] resourceDir)
	{
		this.imageNTHeaders = ntHeader;
		this.dataFile = dataFile;
		this.dataDirOffset = dataDirOffset;

		MemoryStream ms = new MemoryStream(resourceDir);
		BinaryReader reader = new BinaryReader(ms);

		// This value is read only to move the reader forward, and ToBytes writes 1 in its place.
		reader.ReadUInt16();
		// Directories must be read before the entry count because each ResolutionScope takes its
		// bytes from the same reader. The number of directories is not stored in the block; it
		// comes from the metadata blob.
		imageDirs = ReadDirectories(reader);
		numResourceTypes = reader.ReadUInt16();
		resourceEntries = new NameResolver[numResourceTypes];
		for (int i = 0; i < numResourceTypes; i++) {
			resourceEntries[i] = new NameResolver(ntHeader, dataFile, reader);
		}

	}

	internal void ComputeFixupFlags()
	{
		foreach (ResolutionScope iSH in imageDirs)
		{
			if (iSH.NeedsFixup()) {
				canEditActivations = true;
			}
		}
		foreach (NameResolver e in resourceEntries)
		{
			if (e.NeedsFixup())
			{
				canEditActivations = true;
			}
		}
	}

	internal void UpdateFlags(uint flags)
	{
		foreach (NameResolver e in resourceEntries)
		{
			if (e.ApplyFlags(flags)) {
				canEditActivations = true;
			}
		}
	}

	internal byte[] ToBytes()
	{

		MemoryStream dirStream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(dirStream);
		writer.Write((ushort)1);

		int i;
		for (i = 0; i < imageDirs.Length; i++) {
			imageDirs[i].WriteToFile(writer);
		}

		writer.Write(numResourceTypes);
		for (i = 0; i < numResourceTypes; i++) {
			resourceEntries[i].WriteToFile(writer);
		}

		// Shrinking Capacity to Length makes GetBuffer return an array that holds exactly the
		// written bytes, with no unused tail.
		dirStream.Capacity = (int)dirStream.Length;
		dirStream.Close();
		byte[] rsrcDir = dirStream.GetBuffer();

		return rsrcDir;
	}

	private ResolutionScope[] ReadDirectories(BinaryReader reader)
	{

		// Row dataDirOffset of table 6 points to the blob whose headers give one record list per
		// directory.
		MetadataRow[] rows = (MetadataRow[])dataFile.GetTable(6);
		byte[] headers = dataFile.ReadBlob(rows[dataDirOffset].GetOffset());
		ConfigOrigin imageDataDirFile = new ConfigOrigin(dataFile, ResourceStrings.Get("ᒗᓌᓝᓘᓛ"), headers, 0);

		MetadataRecord[] dataDirs;
		MetadataRecord[][] directories;
		imageDataDirFile.ReadHeaders(out dataDirs, out directories);

		ResolutionScope[] results = new ResolutionScope[directories.Length];

		for (int i = 0; i < directories.Length; i++) {
			results[i] = new ResolutionScope(imageNTHeaders, dataFile, directories[i], reader);
		}

		return results;
	}
}
