/*
 * Holds the RSA keys behind license signing and checks, and runs every key operation on them. A
 * signer has one main key and, from ActivationVersion on, a set of small serial keys. Keys come
 * from XML given as a file, stream, string or embedded resource, and are saved back the same way.
 * The main key signs and verifies license text as a SHA-1 hash in a fixed 127-byte block, and also
 * does block-wise private encryption and public decryption. Most public methods call Initialize on
 * first use. LoadDocument calls Initialize without a key, then replaces the key. Two static caches
 * hold the built-in signer and one signer per assembly.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

[LicenseProvider(typeof(CachingLicenseProvider))]
internal sealed partial class LicenseSigner : IDisposable
{
	/// <summary>
	/// One key as BigNumber parts, plus the bit size it was built for. Keys that are generated must
	/// pass IsConsistent before they are kept.
	/// </summary>
	private struct RsaKey
	{
		public BigNumber PrimeP;

		public BigNumber PrimeQ;

		public BigNumber PublicExponent;

		public BigNumber PrivateExponent;

		public BigNumber Modulus;

		public int KeySize;

		/// <summary>
		/// Repeats generation until IsConsistent accepts the result. An exception during an attempt
		/// is swallowed before the check runs.
		/// </summary>
		public RsaKey(int size)
		{
			KeySize = size;
			// A struct constructor must assign every field before the loop uses them, so all
			// BigNumber parts start as null.
			PrimeP = PrimeQ = PublicExponent = PrivateExponent = Modulus = null;
			do
			{
				try
				{
					PublicExponent = BigNumber.a(65537uL);
					PrimeP = BigNumber.a(size, 4, new RNGCryptoServiceProvider());
					PrimeQ = BigNumber.a(size, 4, new RNGCryptoServiceProvider());
					// The primes are exchanged when BigNumber.d(PrimeP, PrimeQ) holds, so their
					// stored order depends only on that test.
					if (BigNumber.d(PrimeP, PrimeQ))
					{
						BigNumber swap = PrimeP;
						PrimeP = PrimeQ;
						PrimeQ = swap;
					}
					Modulus = BigNumber.c(PrimeP, PrimeQ);
					// Each prime is combined with one through BigNumber.b, then the two are joined
					// with BigNumber.c, the same call that made Modulus. PrivateExponent is then
					// derived from this value through buc.
					BigNumber phi = BigNumber.c(BigNumber.b(PrimeP, BigNumber.a(1uL)), BigNumber.b(PrimeQ, BigNumber.a(1uL)));
					PrivateExponent = PublicExponent.buc(phi);
				}
				catch
				{
				}
			}
			while (!IsConsistent());
		}

		public RsaKey(BigNumber primeP, BigNumber primeQ, BigNumber publicExponent, BigNumber modulus, BigNumber privateExponent, int keySize)
		{
			PrimeP = primeP;
			PrimeQ = primeQ;
			PublicExponent = publicExponent;
			Modulus = modulus;
			PrivateExponent = privateExponent;
			KeySize = keySize;
		}

		/// <summary>
		/// Rejects a key when Modulus or PrivateExponent has buf() below KeySize - 2; for KeySize
		/// 1024 both need at least 1022. Above 32 bits it also runs round trips through btx. Two
		/// fixed samples go forward with PublicExponent and back with PrivateExponent, and a padded
		/// block goes the other way. Any mismatch returns false.
		/// </summary>
		public bool IsConsistent()
		{
			if (Modulus.buf() < KeySize - 2)
			{
				return false;
			}
			if (PrivateExponent.buf() < KeySize - 2)
			{
				return false;
			}
			if (KeySize > 32)
			{
				BigNumber sample = new BigNumber(18446744073709551615uL);
				BigNumber encrypted = sample.btx(PublicExponent, Modulus);
				BigNumber decrypted = encrypted.btx(PrivateExponent, Modulus);
				if (sample != decrypted)
				{
					return false;
				}
				sample = new BigNumber(9223372036854775807uL);
				encrypted = sample.btx(PublicExponent, Modulus);
				decrypted = encrypted.btx(PrivateExponent, Modulus);
				if (sample != decrypted)
				{
					return false;
				}
				// Byte length of the private exponent, rounded up. For buf() = 1023: 1023 / 8 =
				// 127, the remainder adds one, so num = 128.
				int num = PrivateExponent.buf() / 8;
				if (PrivateExponent.buf() % 8 > 0)
				{
					num++;
				}
				// For num 128: the payload is 117 zero bytes and the filler is 128 - 117 - 3 = 8
				// bytes. The block has 0 and 2 at the front, random nonzero filler from index 2,
				// and the payload at the end.
				byte[] array = new byte[num - 11];
				byte[] array2 = new byte[num - array.Length - 3];
				byte[] array3 = new byte[num];
				array3[0] = 0;
				array3[1] = 2;
				array3[array3.Length - array.Length - 2] = 0;
				RandomNumberGenerator generator = RandomNumberGenerator.Create();
				generator.GetNonZeroBytes(array2);
				Array.Copy(array2, 0, array3, 2, array2.Length);
				Array.Copy(array, 0, array3, array3.Length - array.Length, array.Length);
				BigNumber padded = new BigNumber(array3);
				encrypted = padded.btx(PrivateExponent, Modulus);
				BigNumber b = encrypted.btx(PublicExponent, Modulus);
				// array4 is compared with array3 starting at index 1, so the leading zero byte of
				// the block is not expected back.
				byte[] array4 = b.bui();
				for (int i = 0; i < array4.Length; i++)
				{
					if (array4[i] != array3[i + 1])
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// The version gate: documents at ActivationVersion or above carry serial keys, and documents
	/// below it do not.
	/// </summary>
	internal static readonly Version LegacyVersion = new Version(1, 0);

	internal static readonly Version ActivationVersion = new Version(2, 0);

	/// <summary>
	/// The highest version the Version setter accepts.
	/// </summary>
	public static readonly Version CurrentVersion = ActivationVersion;

	private Version version = CurrentVersion;

	/// <summary>
	/// Set by the first Initialize call. Public operations check it, so the key is created or
	/// prepared only on first use.
	/// </summary>
	private bool initialized;

	/// <summary>
	/// Assigned only when Initialize generates a key. Dispose releases it.
	/// </summary>
	private RSACryptoServiceProvider rsaProvider;

	/// <summary>
	/// Created in Initialize. EncryptBlock draws its nonzero padding from it, so Initialize must
	/// have run first.
	/// </summary>
	private RandomNumberGenerator random;

	private RsaKey key;

	private License license;

	/// <summary>
	/// Either four generated keys, or a six-slot array filled by LoadDocument in which only the
	/// first four slots are read.
	/// </summary>
	private RsaKey[] serialKeys;

	/// <summary>
	/// Set only by LoadFromFile, and read back through FileName.
	/// </summary>
	internal string SourceFile;

	/// <summary>
	/// Loaded lazily from a manifest resource and shared by every instance.
	/// </summary>
	private static LicenseSigner builtInSigner = null;

	/// <summary>
	/// Maps an assembly's full name to the signer that LoadForType loaded for it.
	/// </summary>
	private static Hashtable signerCache = new Hashtable();

	public LicenseSigner()
	{
	}

	/// <summary>
	/// With generateKey, the key comes from a 1024-bit CSP provider whose exported private
	/// parameters are copied in. This repeats until IsConsistent passes. If anything throws, an
	/// RsaKey(512) is used instead. Without generateKey, the key is all zeros with size 0, for
	/// LoadDocument to fill. Finally, Version drops to LegacyVersion when the value from
	/// AppResources.aG() is below ActivationVersion.
	/// </summary>
	private void Initialize(bool generateKey)
	{
		// Set before any work, so even if a later step fails the instance counts as initialized
		// and is not set up again.
		initialized = true;
		if (generateKey)
		{
			try
			{
				do
				{
					rsaProvider = CreateProvider(1024);
					RSAParameters rSAParameters = rsaProvider.ExportParameters(includePrivateParameters: true);
					key = new RsaKey(BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), 1024);
					key.PrivateExponent = new BigNumber(rSAParameters.D);
					key.PublicExponent = new BigNumber(rSAParameters.Exponent);
					key.Modulus = new BigNumber(rSAParameters.Modulus);
					key.PrimeP = new BigNumber(rSAParameters.P);
					key.PrimeQ = new BigNumber(rSAParameters.Q);
				}
				while (!key.IsConsistent());
			}
			catch
			{
				key = new RsaKey(512);
				// The fallback key keeps the label 1024 even though it was built with size
				// argument 512.
				key.KeySize = 1024;
			}
		}
		else
		{
			key = new RsaKey(BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), 0);
		}
		random = RandomNumberGenerator.Create();
		if (AppResources.aG() != null && AppResources.aG() < ActivationVersion)
		{
			Version = LegacyVersion;
		}
	}

	/// <summary>
	/// Tries four CSP settings in turn, each in the catch of the one before: type 1 with no
	/// container name, type 1 with a named container, the machine key store with no name, and the
	/// machine key store with the name. Exceptions from the last attempt propagate.
	/// </summary>
	internal static RSACryptoServiceProvider CreateProvider(int keySize)
	{
		RSACryptoServiceProvider rSACryptoServiceProvider;
		// The container name joins a ResourceStrings.a value with the current principal's name.
		// Only the second and fourth attempts use it.
		string text = ResourceStrings.a("ᓁᓑᓎᓘᒗᒵᓒᓌᓎᓗᓜᓒᓗᓐ") + Thread.CurrentPrincipal.Identity.Name;
		try
		{
			CspParameters cspParameters = new CspParameters(1);
			cspParameters.KeyContainerName = null;
			cspParameters.Flags &= ~CspProviderFlags.UseDefaultKeyContainer;
			rSACryptoServiceProvider = new RSACryptoServiceProvider(keySize, cspParameters);
			// With PersistKeyInCsp false, the key is not kept in the container once the provider
			// is disposed.
			rSACryptoServiceProvider.PersistKeyInCsp = false;
		}
		catch
		{
			try
			{
				CspParameters cspParameters2 = new CspParameters(1);
				cspParameters2.KeyContainerName = text;
				cspParameters2.Flags &= ~CspProviderFlags.UseDefaultKeyContainer;
				rSACryptoServiceProvider = new RSACryptoServiceProvider(keySize, cspParameters2);
				rSACryptoServiceProvider.PersistKeyInCsp = false;
			}
			catch
			{
				try
				{
					CspParameters cspParameters3 = new CspParameters();
					cspParameters3.Flags = CspProviderFlags.UseMachineKeyStore;
					cspParameters3.KeyContainerName = null;
					rSACryptoServiceProvider = new RSACryptoServiceProvider(keySize, cspParameters3);
					rSACryptoServiceProvider.PersistKeyInCsp = false;
				}
				catch
				{
					CspParameters cspParameters4 = new CspParameters();
					cspParameters4.Flags = CspProviderFlags.UseMachineKeyStore;
					cspParameters4.KeyContainerName = text;
					rSACryptoServiceProvider = new RSACryptoServiceProvider(keySize, cspParameters4);
					rSACryptoServiceProvider.PersistKeyInCsp = false;
				}
			}
		}
		return rSACryptoServiceProvider;
	}

	public LicenseSigner(string fileName)
	{
		LoadFromFile(fileName);
	}

	public LicenseSigner(Stream stream)
	{
		LoadFromStream(stream);
	}

	/// <summary>
	/// Fields are set to null after release, so a second call does nothing.
	/// </summary>
	public void Dispose()
	{
		if (license != null)
		{
			license.Dispose();
			license = null;
		}
		if (rsaProvider != null)
		{
			((IDisposable)rsaProvider).Dispose();
			rsaProvider = null;
		}
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Double-checked locking on the type object, so concurrent first calls load the resource only
	/// once.
	/// </summary>
	private LicenseSigner BuiltInSigner
	{
		get
		{
			if (builtInSigner == null)
			{
				lock (typeof(LicenseSigner))
				{
					if (builtInSigner == null)
					{
						builtInSigner = new LicenseSigner();
						builtInSigner.LoadFromStream(typeof(LicenseSigner).Assembly.GetManifestResourceStream(ResourceStrings.a("ᓁᓑᓎᓘᒗᒵᓒᓌᓎᓗᓜᓒᓗᓐᒗᒹᓞᓋᓕᓒᓌᒗᓕᓜᓔ")));
					}
				}
			}
			return builtInSigner;
		}
	}

	/// <summary>
	/// Returns null below ActivationVersion. Otherwise the four serial keys of 32, 48, 64 and 160
	/// bits are generated on first access, each through the retry loop of RsaKey. The main key is
	/// then initialized if that has not happened yet.
	/// </summary>
	private RsaKey[] SerialKeys
	{
		get
		{
			if (Version < ActivationVersion)
			{
				return null;
			}
			if (serialKeys == null)
			{
				serialKeys = new RsaKey[4]
				{
					new RsaKey(32),
					new RsaKey(48),
					new RsaKey(64),
					new RsaKey(160)
				};
			}
			if (!initialized)
			{
				Initialize(generateKey: true);
			}
			return serialKeys;
		}
	}

	/// <summary>
	/// Builds public key documents for the built-in signer and for this instance. It compares the
	/// text of one nested element, chosen by two ResourceStrings.a names.
	/// </summary>
	public bool IsBuiltInKey
	{
		get
		{
			XmlDocument xmlDocument = BuiltInSigner.CreateKeyDocument(false, 0);
			XmlDocument xmlDocument2 = CreateKeyDocument(false, 0);
			return xmlDocument.DocumentElement[ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎ")][ResourceStrings.a("ᒶᓘᓍᓞᓕᓞᓜ")].InnerText == xmlDocument2.DocumentElement[ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎ")][ResourceStrings.a("ᒶᓘᓍᓞᓕᓞᓜ")].InnerText;
		}
	}

	public string FileName
	{
		get
		{
			return SourceFile;
		}
	}

	public Version Version
	{
		get
		{
			return version;
		}
		// Only versions newer than CurrentVersion are refused. With CurrentVersion 2.0, setting
		// 3.0 throws and 1.0 is accepted.
		set
		{
			if (CurrentVersion.CompareTo(value) < 0)
			{
				string msg = ResourceStrings.a("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒴᓎᓢᓜᒿᓎᓛᓜᓒᓘᓗ");
				object[] array = new object[1] { CurrentVersion };
				throw new ConfigException(msg, array);
			}
			version = value;
		}
	}

	private void DemandAccess()
	{
	}

	[Obsolete("Use Save( string ) to save the private key and, Export( string, SerialNumberSizes ) to export the public key.")]
	public void SaveKeyFile(string fileName, bool includePrivate)
	{
		DemandAccess();
		GetKeyDocument(includePrivate).Save(fileName);
	}

	/// <summary>
	/// Every Save method goes through GetKeyDocument. Only the includePrivate flag differs between
	/// the public and private variants.
	/// </summary>
	public void SavePrivateKeyFile(string fileName)
	{
		DemandAccess();
		GetKeyDocument(includePrivate: true).Save(fileName);
	}

	public void SavePublicKeyFile(string fileName)
	{
		DemandAccess();
		GetKeyDocument(includePrivate: false).Save(fileName);
	}

	[Obsolete("Use Save( Stream ) to save the private key and, Export( Stream, SerialNumberSizes ) to export the public key.")]
	public void SaveKeyStream(Stream stream, bool includePrivate)
	{
		DemandAccess();
		GetKeyDocument(includePrivate).Save(stream);
	}

	public void SavePrivateKeyStream(Stream stream)
	{
		DemandAccess();
		GetKeyDocument(includePrivate: true).Save(stream);
	}

	public void SavePublicKeyStream(Stream stream)
	{
		DemandAccess();
		GetKeyDocument(includePrivate: false).Save(stream);
	}

	public void LoadFromFile(string fileName)
	{
		// Stored before loading, so FileName is set even if parsing then throws.
		SourceFile = fileName;
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.Load(fileName);
		LoadDocument(xmlDocument);
	}

	public void LoadFromStream(Stream stream)
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.Load(stream);
		LoadDocument(xmlDocument);
	}

	/// <summary>
	/// Serializes the key document to a string.
	/// </summary>
	public string ExportXml(bool includePrivate)
	{
		XmlNode xmlNode = GetKeyDocument(includePrivate);
		if (!(xmlNode is XmlDocument))
		{
			xmlNode = xmlNode.OwnerDocument;
		}
		using (MemoryStream memoryStream = new MemoryStream())
		{
			// UTF-8 without an identifier, so the returned string has no leading byte-order mark.
			// The writer is disposed before ToArray so all buffered text reaches the stream.
			using (TextWriter w = new StreamWriter(memoryStream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)))
			{
				((XmlDocument)xmlNode).Save(w);
			}
			return Encoding.UTF8.GetString(memoryStream.ToArray());
		}
	}

	public void LoadFromXml(string xml)
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(xml);
		LoadDocument(xmlDocument);
	}

	private XmlDocument GetKeyDocument(bool includePrivate)
	{
		return CreateKeyDocument(includePrivate, 14);
	}

	/// <summary>
	/// Writes one key element with size, exponent and modulus as base64 of bui(). Primes and the
	/// private exponent are added only when includePrivate is true. ReadKey reads the same
	/// attribute names, so the two methods must stay in step.
	/// </summary>
	private void AppendKeyElement(XmlNode parent, RsaKey rsaKey, bool includePrivate)
	{
		XmlDocument ownerDocument = parent.OwnerDocument;
		XmlNode xmlNode = ownerDocument.CreateElement(ResourceStrings.a("ᒴᓎᓢ"));
		XmlAttribute xmlAttribute = ownerDocument.CreateAttribute(ResourceStrings.a("ᓜᓒᓣᓎ"));
		xmlAttribute.Value = XmlConvert.ToString(rsaKey.KeySize);
		xmlNode.Attributes.Append(xmlAttribute);
		xmlAttribute = ownerDocument.CreateAttribute(ResourceStrings.a("ᓎ"));
		xmlAttribute.Value = Convert.ToBase64String(rsaKey.PublicExponent.bui());
		xmlNode.Attributes.Append(xmlAttribute);
		xmlAttribute = ownerDocument.CreateAttribute(ResourceStrings.a("ᓗ"));
		xmlAttribute.Value = Convert.ToBase64String(rsaKey.Modulus.bui());
		xmlNode.Attributes.Append(xmlAttribute);
		if (includePrivate)
		{
			xmlAttribute = ownerDocument.CreateAttribute(ResourceStrings.a("ᓙ"));
			xmlAttribute.Value = Convert.ToBase64String(rsaKey.PrimeP.bui());
			xmlNode.Attributes.Append(xmlAttribute);
			xmlAttribute = ownerDocument.CreateAttribute(ResourceStrings.a("ᓚ"));
			xmlAttribute.Value = Convert.ToBase64String(rsaKey.PrimeQ.bui());
			xmlNode.Attributes.Append(xmlAttribute);
			xmlAttribute = ownerDocument.CreateAttribute(ResourceStrings.a("ᓍ"));
			xmlAttribute.Value = Convert.ToBase64String(rsaKey.PrivateExponent.bui());
			xmlNode.Attributes.Append(xmlAttribute);
		}
		parent.AppendChild(xmlNode);
	}

	/// <summary>
	/// Prepares without generating a key, then checks the root name and the version attribute,
	/// throwing the same ConfigException for either. The Version setter refuses files newer than
	/// CurrentVersion. The key is reset to zeros labelled 1024, and each part is filled only if its
	/// node exists. A public-only file therefore leaves PrivateExponent zero, and SignBytes refuses
	/// to sign with it.
	/// </summary>
	private void LoadDocument(XmlDocument document)
	{
		if (!initialized)
		{
			Initialize(generateKey: false);
		}
		XmlNode documentElement = document.DocumentElement;
		if (documentElement.LocalName != ResourceStrings.a("ᒼᓒᓐᓗᓒᓗᓐᒴᓎᓢ"))
		{
			throw new ConfigException(ResourceStrings.a("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒴᓎᓢᒯᓒᓕᓎ"));
		}
		if (documentElement.Attributes[ResourceStrings.a("ᓟᓎᓛᓜᓒᓘᓗ")] == null)
		{
			throw new ConfigException(ResourceStrings.a("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒴᓎᓢᒯᓒᓕᓎ"));
		}
		// new Version throws on a malformed version string.
		Version = new Version(documentElement.Attributes[ResourceStrings.a("ᓟᓎᓛᓜᓒᓘᓗ")].Value);
		key = new RsaKey(BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), BigNumber.a(0uL), 1024);
		XmlNode xmlNode = documentElement.SelectSingleNode(ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒹ"));
		byte[] array;
		if (xmlNode != null)
		{
			// Node text must be valid base64, or FromBase64String throws FormatException.
			array = Convert.FromBase64String(xmlNode.InnerXml);
			key.PrimeP = new BigNumber(array);
		}
		xmlNode = documentElement.SelectSingleNode(ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒺ"));
		if (xmlNode != null)
		{
			array = Convert.FromBase64String(xmlNode.InnerXml);
			key.PrimeQ = new BigNumber(array);
		}
		xmlNode = documentElement.SelectSingleNode(ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒭ"));
		if (xmlNode != null)
		{
			array = Convert.FromBase64String(xmlNode.InnerXml);
			key.PrivateExponent = new BigNumber(array);
		}
		xmlNode = documentElement.SelectSingleNode(ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒮᓡᓙᓘᓗᓎᓗᓝ"));
		if (xmlNode != null)
		{
			array = Convert.FromBase64String(xmlNode.InnerXml);
			key.PublicExponent = new BigNumber(array);
		}
		xmlNode = documentElement.SelectSingleNode(ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒶᓘᓍᓞᓕᓞᓜ"));
		if (xmlNode != null)
		{
			array = Convert.FromBase64String(xmlNode.InnerXml);
			key.Modulus = new BigNumber(array);
		}
		if (Version >= ActivationVersion)
		{
			// Six slots are allocated but only four are read. Slots 4 and 5 remain default structs
			// with null parts.
			serialKeys = new RsaKey[6];
			serialKeys[0] = ReadKey(documentElement.SelectSingleNode(ResourceStrings.a("ᒼᒷᒴᓎᓢᓜᒘᒴᓎᓢᓄᒉᒩᓜᓒᓣᓎᒉᒦᒉᒐᒜᒛᒐᒉᓆ")), 32);
			serialKeys[1] = ReadKey(documentElement.SelectSingleNode(ResourceStrings.a("ᒼᒷᒴᓎᓢᓜᒘᒴᓎᓢᓄᒉᒩᓜᓒᓣᓎᒉᒦᒉᒐᒝᒡᒐᒉᓆ")), 48);
			serialKeys[2] = ReadKey(documentElement.SelectSingleNode(ResourceStrings.a("ᒼᒷᒴᓎᓢᓜᒘᒴᓎᓢᓄᒉᒩᓜᓒᓣᓎᒉᒦᒉᒐᒟᒝᒐᒉᓆ")), 64);
			serialKeys[3] = ReadKey(documentElement.SelectSingleNode(ResourceStrings.a("ᒼᒷᒴᓎᓢᓜᒘᒴᓎᓢᓄᒉᒩᓜᓒᓣᓎᒉᒦᒉᒐᒚᒟᒙᒐᒉᓆ")), 160);
		}
	}

	/// <summary>
	/// A missing node yields an all-zero key of the requested size. Otherwise the size, exponent
	/// and modulus attributes are required, and any missing one throws. The private parts are read
	/// only when all three are present. The size from the document overrides the keySize argument.
	/// </summary>
	private RsaKey ReadKey(XmlNode node, int keySize)
	{
		BigNumber primeP = BigNumber.a(0uL);
		BigNumber primeQ = BigNumber.a(0uL);
		BigNumber modulus = BigNumber.a(0uL);
		BigNumber exponent = BigNumber.a(0uL);
		BigNumber privateExponent = BigNumber.a(0uL);
		if (node == null)
		{
			return new RsaKey(primeP, primeQ, exponent, modulus, privateExponent, keySize);
		}
		if (node.Attributes[ResourceStrings.a("ᓜᓒᓣᓎ")] == null)
		{
			throw new ConfigException(ResourceStrings.a("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓒᓐᓗᓒᓗᓐᒴᓎᓢᒯᓘᓛᓖᓊᓝ"));
		}
		int num = XmlConvert.ToInt32(node.Attributes[ResourceStrings.a("ᓜᓒᓣᓎ")].Value);
		if (node.Attributes[ResourceStrings.a("ᓎ")] == null)
		{
			throw new ConfigException(ResourceStrings.a("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓒᓐᓗᓒᓗᓐᒴᓎᓢᒯᓘᓛᓖᓊᓝ"));
		}
		exponent = new BigNumber(Convert.FromBase64String(node.Attributes[ResourceStrings.a("ᓎ")].Value.Trim()));
		if (node.Attributes[ResourceStrings.a("ᓗ")] == null)
		{
			throw new ConfigException(ResourceStrings.a("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓒᓐᓗᓒᓗᓐᒴᓎᓢᒯᓘᓛᓖᓊᓝ"));
		}
		modulus = new BigNumber(Convert.FromBase64String(node.Attributes[ResourceStrings.a("ᓗ")].Value.Trim()));
		if (node.Attributes[ResourceStrings.a("ᓙ")] != null && node.Attributes[ResourceStrings.a("ᓚ")] != null && node.Attributes[ResourceStrings.a("ᓍ")] != null)
		{
			primeP = new BigNumber(Convert.FromBase64String(node.Attributes[ResourceStrings.a("ᓙ")].Value.Trim()));
			primeQ = new BigNumber(Convert.FromBase64String(node.Attributes[ResourceStrings.a("ᓚ")].Value.Trim()));
			privateExponent = new BigNumber(Convert.FromBase64String(node.Attributes[ResourceStrings.a("ᓍ")].Value.Trim()));
		}
		return new RsaKey(primeP, primeQ, exponent, modulus, privateExponent, num);
	}

	/// <summary>
	/// The property is set before GetSignedContent runs, so its value is covered by the signature.
	/// The base64 signature of the UTF-8 content is then passed to license.g.
	/// </summary>
	public void SignLicense(AppResources license)
	{
		if (!initialized)
		{
			Initialize(generateKey: true);
		}
		DemandAccess();
		license.GetProperties()[ResourceStrings.a("ᓈᓈᓁᒵᓈᒹᒻᒸ")] = ResourceStrings.a("ᒽᒻᒾᒮ");
		string s = GetSignedContent(license);
		license.g(Convert.ToBase64String(SignBytes(Encoding.UTF8.GetBytes(s))));
	}

	public string SignData(string data)
	{
		if (!initialized)
		{
			Initialize(generateKey: true);
		}
		DemandAccess();
		return Convert.ToBase64String(SignBytes(Encoding.UTF8.GetBytes(data)));
	}

	/// <summary>
	/// Any exception, such as bad base64 from license.f() or a bad key, yields false instead of
	/// propagating.
	/// </summary>
	public bool VerifyLicense(AppResources license)
	{
		try
		{
			if (!initialized)
			{
				Initialize(generateKey: true);
			}
			string s = GetSignedContent(license);
			byte[] data = Encoding.UTF8.GetBytes(s);
			byte[] signature = Convert.FromBase64String(license.f());
			return VerifySignature(data, signature);
		}
		catch
		{
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the block that SignBytes signs. Index 0 is 1, indices 1 to 90 are 0xFF, index 91 is
	/// 0, 92 to 106 hold the fixed 15-byte prefix, and 107 to 126 hold the 20-byte SHA-1 hash. The
	/// signature goes through btx with the public exponent and modulus, and each result byte is
	/// compared with the block at the same index.
	/// </summary>
	public bool VerifySignature(byte[] data, byte[] signature)
	{
		if (!initialized)
		{
			Initialize(generateKey: true);
		}
		byte[] array = new SHA1Managed().ComputeHash(data);
		byte[] array2 = new byte[127];
		byte[] array3 = new byte[15]
		{
			48, 33, 48, 9, 6, 5, 43, 14, 3, 2,
			26, 5, 0, 4, 20
		};
		Array.Copy(array, 0, array2, array2.Length - array.Length, array.Length);
		Array.Copy(array3, 0, array2, array2.Length - array.Length - array3.Length, array3.Length);
		for (int i = 1; i < array2.Length - array.Length - array3.Length; i++)
		{
			array2[i] = byte.MaxValue;
		}
		array2[0] = 1;
		array2[array2.Length - 1 - array.Length - array3.Length] = 0;
		BigNumber signatureNumber = new BigNumber(signature);
		BigNumber decrypted = signatureNumber.btx(key.PublicExponent, key.Modulus);
		byte[] result = decrypted.bui();
		for (int i = 0; i < result.Length; i++)
		{
			if (result[i] != array2[i])
			{
				return false;
			}
		}
		return true;
	}

	public byte[] SignBytes(byte[] data)
	{
		if (!initialized)
		{
			Initialize(generateKey: true);
		}
		// Refuses to sign when PrivateExponent is null or equals zero. This is the state a key
		// loaded without private parts is in.
		if (BigNumber.a(key.PrivateExponent, (BigNumber)null) || BigNumber.a(key.PrivateExponent, BigNumber.a(0uL)))
		{
			throw new ConfigException(ResourceStrings.a("ᒮᓈᒶᓒᓜᓜᓒᓗᓐᒹᓛᓒᓟᓊᓝᓎᒴᓎᓢ"));
		}
		// This block layout must match VerifySignature exactly, or no signature will verify.
		byte[] array = new SHA1Managed().ComputeHash(data);
		byte[] array2 = new byte[127];
		byte[] array3 = new byte[15]
		{
			48, 33, 48, 9, 6, 5, 43, 14, 3, 2,
			26, 5, 0, 4, 20
		};
		Array.Copy(array, 0, array2, array2.Length - array.Length, array.Length);
		Array.Copy(array3, 0, array2, array2.Length - array.Length - array3.Length, array3.Length);
		for (int i = 1; i < array2.Length - array.Length - array3.Length; i++)
		{
			array2[i] = byte.MaxValue;
		}
		array2[0] = 1;
		array2[array2.Length - 1 - array.Length - array3.Length] = 0;
		BigNumber padded = new BigNumber(array2);
		BigNumber signature = padded.btx(key.PrivateExponent, key.Modulus);
		return signature.bui();
	}

	public bool VerifyBase64Signature(string data, string signature)
	{
		if (!initialized)
		{
			Initialize(generateKey: true);
		}
		return VerifySignature(Encoding.UTF8.GetBytes(data), Convert.FromBase64String(signature));
	}

	/// <summary>
	/// Splits the data into chunks of the private exponent's byte length minus 11 and encrypts each
	/// with EncryptBlock. With 128 bytes, a chunk is 117. 300 bytes become two full chunks covering
	/// 234 bytes, then a last block of 66. Every output block is 128 bytes, and empty input gives
	/// empty output.
	/// </summary>
	public byte[] PrivateEncrypt(byte[] data)
	{
		if (!initialized)
		{
			Initialize(generateKey: true);
		}
		if (BigNumber.a(key.PrivateExponent, (BigNumber)null) || BigNumber.a(key.PrivateExponent, BigNumber.a(0uL)))
		{
			throw new ConfigException(ResourceStrings.a("ᒮᓈᒶᓒᓜᓜᓒᓗᓐᒹᓛᓒᓟᓊᓝᓎᒴᓎᓢ"));
		}
		DemandAccess();
		// The capacity is only a starting size. The stream grows as blocks are written.
		using (MemoryStream memoryStream = new MemoryStream(data.Length * 2))
		{
			int num = key.PrivateExponent.buf() / 8;
			if (key.PrivateExponent.buf() % 8 > 0)
			{
				num++;
			}
			num -= 11;
			byte[] array = new byte[num];
			if (data.Length >= num)
			{
				int num2 = data.Length / num;
				num2 *= num;
				int num3 = 0;
				while (num3 < num2)
				{
					Array.Copy(data, num3, array, 0, num);
					byte[] array2 = EncryptBlock(array);
					memoryStream.Write(array2, 0, array2.Length);
					num3 += num;
				}
			}
			int num4 = data.Length % num;
			if (num4 > 0)
			{
				array = new byte[num4];
				Array.Copy(data, data.Length - num4, array, 0, num4);
				byte[] array2 = EncryptBlock(array);
				memoryStream.Write(array2, 0, array2.Length);
			}
			memoryStream.Flush();
			return memoryStream.ToArray();
		}
	}

	/// <summary>
	/// For num 128 and a 20-byte block: 0 and 2 at the front, 105 random nonzero bytes from index
	/// 2, a zero at index 107, and the data at 108 to 127. A result shorter than num is copied in
	/// after one leading zero byte, so output blocks always have num bytes.
	/// </summary>
	private byte[] EncryptBlock(byte[] block)
	{
		int num = key.PrivateExponent.buf() / 8;
		if (key.PrivateExponent.buf() % 8 > 0)
		{
			num++;
		}
		if (block.Length > num - 11)
		{
			throw new CryptographicException(ResourceStrings.a("ᒮᓗᓌᓛᓢᓙᓝᓒᓘᓗᒉᓎᓛᓛᓘᓛᒗ"));
		}
		byte[] array = new byte[num - block.Length - 3];
		random.GetNonZeroBytes(array);
		byte[] array2 = new byte[num];
		array2[0] = 0;
		array2[1] = 2;
		array2[array2.Length - block.Length - 2] = 0;
		Array.Copy(array, 0, array2, 2, array.Length);
		Array.Copy(block, 0, array2, array2.Length - block.Length, block.Length);
		BigNumber padded = new BigNumber(array2);
		BigNumber encrypted = padded.btx(key.PrivateExponent, key.Modulus);
		byte[] array3 = encrypted.bui();
		if (array3.Length == num)
		{
			return array3;
		}
		byte[] array4 = new byte[num];
		Array.Copy(array3, 0, array4, 1, array3.Length);
		return array4;
	}

	public byte[] PrivateEncryptText(string text)
	{
		return PrivateEncrypt(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>
	/// Cuts the input into blocks of the modulus byte length and decrypts each. The input length
	/// must be a whole multiple of that length, or the last Array.Copy throws.
	/// </summary>
	public byte[] PublicDecrypt(byte[] data)
	{
		if (!initialized)
		{
			Initialize(generateKey: true);
		}
		using (MemoryStream memoryStream = new MemoryStream())
		{
			int num = key.Modulus.buf();
			int num2 = num / 8;
			if (num % 8 > 0)
			{
				num2++;
			}
			byte[] array = new byte[num2];
			int num3 = 0;
			while (num3 < data.Length)
			{
				Array.Copy(data, num3, array, 0, num2);
				byte[] array2 = DecryptBlock(array);
				memoryStream.Write(array2, 0, array2.Length);
				num3 += num2;
			}
			memoryStream.Flush();
			return memoryStream.ToArray();
		}
	}

	/// <summary>
	/// The block must be exactly the private exponent's byte length, and its value must be below
	/// Modulus. After btx with the public exponent, the first byte of bui() must be 2 because the
	/// leading zero is not returned. The first zero after it ends the filler, and everything past
	/// that zero is the data.
	/// </summary>
	private byte[] DecryptBlock(byte[] block)
	{
		int num = key.PrivateExponent.buf() / 8;
		if (key.PrivateExponent.buf() % 8 > 0)
		{
			num++;
		}
		if (block.Length != num)
		{
			throw new CryptographicException(ResourceStrings.a("ᒭᓎᓌᓛᓢᓙᓝᓒᓘᓗᒉᓎᓛᓛᓘᓛᒗ"));
		}
		BigNumber encrypted = new BigNumber(block);
		if (encrypted >= key.Modulus)
		{
			throw new CryptographicException(ResourceStrings.a("ᒭᓎᓌᓛᓢᓙᓝᓒᓘᓗᒉᓎᓛᓛᓘᓛᒗ"));
		}
		BigNumber decrypted = encrypted.btx(key.PublicExponent, key.Modulus);
		byte[] array = decrypted.bui();
		if (array[0] != 2)
		{
			throw new CryptographicException(ResourceStrings.a("ᒭᓎᓌᓛᓢᓙᓝᓒᓘᓗᒉᓎᓛᓛᓘᓛᒗ"));
		}
		int num2 = -1;
		for (int i = 1; i < array.Length; i++)
		{
			if (array[i] == 0)
			{
				num2 = i;
				break;
			}
		}
		if (num2 == -1)
		{
			throw new CryptographicException(ResourceStrings.a("ᒭᓎᓜᓌᓛᓢᓙᓝᓒᓘᓗᒉᓎᓛᓛᓘᓛᒗ"));
		}
		byte[] array2 = new byte[array.Length - num2 - 1];
		Array.Copy(array, num2 + 1, array2, 0, array2.Length);
		return array2;
	}

	public string PublicDecryptText(byte[] data)
	{
		return Encoding.UTF8.GetString(PublicDecrypt(data));
	}

	/// <summary>
	/// Builds a fresh document and passes its root to license.bh, then works on the node that call
	/// returns. Matching nodes are removed, one attribute is dropped, and each attribute named in a
	/// limit's UnprotectedAttributes is stripped. Those parts are absent from the signed text, so
	/// they can change without breaking the signature.
	/// </summary>
	private string GetSignedContent(AppResources license)
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration(ResourceStrings.a("ᒚᒗᒙ"), ResourceStrings.a("ᒾᒽᒯᒖᒡ"), null));
		xmlDocument.AppendChild(xmlDocument.CreateElement(ResourceStrings.a("ᒭᓞᓖᓖᓢ")));
		XmlNode xmlNode = license.bh(xmlDocument.DocumentElement);
		XmlNode xmlNode2 = xmlNode.SelectSingleNode(ResourceStrings.a("ᒘᒘᒶᓎᓝᓊ"));
		// The query runs again after each removal, so no stored node list is walked while the tree
		// changes.
		while (xmlNode2 != null)
		{
			xmlNode2.ParentNode.RemoveChild(xmlNode2);
			xmlNode2 = xmlNode.SelectSingleNode(ResourceStrings.a("ᒘᒘᒶᓎᓝᓊ"));
		}
		xmlNode2 = xmlNode.SelectSingleNode(ResourceStrings.a("ᒘᒘᒼᓎᓛᓒᓊᓕᒷᓞᓖᓋᓎᓛ"));
		if (xmlNode2 != null && xmlNode2.Attributes[ResourceStrings.a("ᓡᓖᓕᒣᓜᓙᓊᓌᓎ")] != null)
		{
			xmlNode2.Attributes.Remove(xmlNode2.Attributes[ResourceStrings.a("ᓡᓖᓕᒣᓜᓙᓊᓌᓎ")]);
		}
		XmlNodeList xmlNodeList = xmlNode.SelectNodes(ResourceStrings.a("ᒘᒘᒵᓒᓖᓒᓝ"));
		foreach (XmlNode item in xmlNodeList)
		{
			string text = null;
			LicenseBase limit = null;
			// Reads the type name from one attribute, or from a second attribute when the first is
			// absent.
			if (item.Attributes[ResourceStrings.a("ᓗᓎᓝᒽᓢᓙᓎ")] == null)
			{
				text = item.Attributes[ResourceStrings.a("ᓝᓢᓙᓎ")].Value;
			}
			else
			{
				text = item.Attributes[ResourceStrings.a("ᓗᓎᓝᒽᓢᓙᓎ")].Value;
			}
			limit = LicenseBase.n(text);
			limit.SetLicense(license);
			if (limit != null && limit.UnprotectedAttributes != null)
			{
				// Names are split on commas without trimming, so a listed name must match the
				// attribute name exactly.
				string[] array = limit.UnprotectedAttributes.Split(',');
				foreach (string name in array)
				{
					if (item.Attributes[name] != null)
					{
						item.Attributes.RemoveNamedItem(name);
					}
				}
			}
		}
		return xmlNode.InnerXml;
	}

	/// <summary>
	/// A relative name is combined with the directory, or with
	/// AppResources.GetDefaultCultureName(), through a ResourceStrings.a format string and made
	/// absolute. If that file does not exist, two suffixes are tried in order. Null is returned
	/// only when none of the three paths exists.
	/// </summary>
	public static LicenseSigner FindAndLoad(string fileName, string directory)
	{
		string text = null;
		if (!Path.IsPathRooted(fileName))
		{
			text = Path.GetFullPath(string.Format(CultureInfo.InvariantCulture, ResourceStrings.a("ᓤᒙᓦᓅᓤᒚᓦ"), (directory != null) ? directory : AppResources.GetDefaultCultureName(), fileName));
		}
		else
		{
			text = fileName;
		}
		if (!File.Exists(text))
		{
			if (File.Exists(text + ResourceStrings.a("ᒗᓕᓜᓔ")))
			{
				text += ResourceStrings.a("ᒗᓕᓜᓔ");
			}
			else
			{
				if (!File.Exists(text + ResourceStrings.a("ᒗᓙᓕᓜᓔ")))
				{
					return null;
				}
				text += ResourceStrings.a("ᒗᓙᓕᓜᓔ");
			}
		}
		return new LicenseSigner(text);
	}

	public static LicenseSigner LoadByName(string fileName)
	{
		return FindAndLoad(fileName, null);
	}

	/// <summary>
	/// Returns the cached signer for the assembly when there is one. Otherwise it tries resource
	/// names built from growing prefixes of the type's full name, from none to all parts. A type
	/// with three name parts gives four attempts. A resource that fails to load is skipped, and the
	/// first success ends the search. If none loads, LicenseException is thrown.
	/// </summary>
	public static LicenseSigner LoadForType(Type type)
	{
		LicenseSigner signer = null;
		signer = signerCache[type.Assembly.FullName] as LicenseSigner;
		if (signer != null)
		{
			return signer;
		}
		string text = type.Assembly.GetName().Name + ResourceStrings.a("ᒗᓙᓕᓜᓔ");
		string text2 = null;
		string[] array = type.FullName.Split('.');
		for (int i = 0; i <= array.Length; i++)
		{
			if (text2 != null)
			{
				text2 += ResourceStrings.a("ᒗ");
			}
			if (i > 0)
			{
				text2 += array[i - 1];
			}
			Stream manifestResourceStream = type.Assembly.GetManifestResourceStream(text2 + ((text2 == null) ? ResourceStrings.a("") : ResourceStrings.a("ᒗ")) + text);
			if (manifestResourceStream != null)
			{
				try
				{
					signer = new LicenseSigner(manifestResourceStream);
				}
				catch
				{
					continue;
				}
				manifestResourceStream.Close();
				break;
			}
		}
		if (signer == null)
		{
			throw new LicenseException(type, null, Localizer.GetDefault().FormatString(ResourceStrings.a("ᒮᓈᒷᓘᒹᓞᓋᓕᓒᓌᒴᓎᓢ"), type.Assembly.GetName().Name, type.Namespace, type.Assembly.GetName().Name));
		}
		signerCache[type.Assembly.FullName] = signer;
		return signer;
	}

	/// <summary>
	/// Only raises the version, and only ever to ActivationVersion. From 1.0, target 2.0 gives 2.0,
	/// while target 1.5 changes nothing.
	/// </summary>
	public void UpgradeTo(Version target)
	{
		if (target >= ActivationVersion && Version < target)
		{
			Version = ActivationVersion;
		}
	}

	public string FormatKey(AppResources license, KeyFormat format, int[] groups, int seed)
	{
		return FormatKey(license.GetSerialNumber(), format, groups, seed);
	}

	public string FormatKeyWith(AppResources license, KeyFormat format, int seed)
	{
		return FormatKey(license, format, GetGroupSizes(format), seed);
	}

	/// <summary>
	/// Reverses nested spans from the outside in, then the first half. Example "abcd": the whole
	/// string reversed gives "dcba", the span at index 1 of length 2 gives "dbca", and the first
	/// half gives "bdca". ReverseSwapChunks runs the same reversals in the opposite order, so it
	/// undoes this.
	/// </summary>
	internal static string ReverseChunks(string text)
	{
		char[] array = text.ToCharArray();
		int num = text.Length >> 1;
		for (int num2 = text.Length; num2 > 0; num2 -= 2)
		{
			Array.Reverse(array, (text.Length - num2) / 2, num2);
		}
		Array.Reverse(array, 0, num);
		return new string(array);
	}

	internal static string ReverseSwapChunks(string text)
	{
		char[] array = text.ToCharArray();
		int num = text.Length >> 1;
		Array.Reverse(array, 0, num);
		for (int num2 = text.Length; num2 > 0; num2 -= 2)
		{
			Array.Reverse(array, (text.Length - num2) / 2, num2);
		}
		return new string(array);
	}

	public string FormatKeyText(string text, KeyFormat format, int seed)
	{
		return FormatKey(text, format, GetGroupSizes(format), seed);
	}

	/// <summary>
	/// Hashes the string from BuildInfo.GetInstance().e(license.getFileVersion()) and masks it to
	/// 30 bits. With num2 fixed at 0, each XOR leaves num as it is. The number is padded to ten
	/// characters and split five and five, and a five-character group from num2 &lt;&lt; 8 is
	/// added. The pieces are joined with dashes and passed through ReverseChunks.
	/// </summary>
	public static string GenerateSerial(AppResources license)
	{
		string b = BuildInfo.GetInstance().e(license.getFileVersion());
		uint num = (uint)(LicenseBase.UnsignedHash(b) & 0x3FFFFFFF);
		uint num2 = 0u;
		num = ((num ^ num2) & 0xFF) | ((num ^ (num2 << 8)) & 0xFF00) | ((num ^ (num2 << 16)) & 0xFF0000) | ((num ^ (num2 << 24)) & 0xFF000000);
		string path = ResourceStrings.a("ᒙᒙᒙᒙᒙᒙᒙᒙᒙᒙ") + num.ToString(CultureInfo.InvariantCulture);
		path = path.Substring(path.Length - 10);
		string path2 = ResourceStrings.a("ᒙᒙᒙᒙᒙ");
		uint val = num2 << 8;
		path2 += val.ToString(CultureInfo.InvariantCulture);
		path2 = path2.Substring(path2.Length - 5);
		path = path.Substring(0, path.Length / 2) + '-' + path.Substring(path.Length / 2) + '-' + path2;
		return ReverseChunks(path);
	}

	/// <summary>
	/// Undoes ReverseChunks. It then reads the third group at index 12, and the first two groups at
	/// 0 and 6 with the dashes skipped. Shifting the third group right by 8 recovers num2, and the
	/// XOR is undone. The result is the seed for a numeric key in eight groups of 8. For a serial
	/// from GenerateSerial the third group is 0, so the seed equals the masked hash.
	/// </summary>
	public string ParseSerial(string serial)
	{
		serial = ReverseSwapChunks(serial);
		string val = serial.Substring(12);
		string value = serial.Substring(0, 5) + serial.Substring(6, 5);
		uint num = Convert.ToUInt32(val, CultureInfo.InvariantCulture) >> 8;
		uint value2 = Convert.ToUInt32(value, CultureInfo.InvariantCulture);
		value2 = ((value2 ^ num) & 0xFF) | ((value2 ^ (num << 8)) & 0xFF00) | ((value2 ^ (num << 16)) & 0xFF0000) | ((value2 ^ (num << 24)) & 0xFF000000);
		return FormatKey((string)null, KeyFormat.Numeric, new int[8] { 8, 8, 8, 8, 8, 8, 8, 8 }, (int)value2);
	}

	/// <summary>
	/// Uses the same 30-bit hash of the serial for both numeric arguments, with 8 as the last
	/// argument.
	/// </summary>
	public bool CheckSerial(string serial, string activationKey)
	{
		return ValidateKey((string)null, activationKey, LicenseBase.UnsignedHash(serial) & 0x3FFFFFFF, LicenseBase.UnsignedHash(serial) & 0x3FFFFFFF, 8);
	}

	public bool ValidateKey(AppResources license, string activationKey)
	{
		return ValidateKey(license.GetSerialNumber(), activationKey, license.u(), license.w(), license.B());
	}

	public int GetKeyCode(AppResources license, string activationKey)
	{
		KeyFormat format;
		return DecodeKey(license.GetSerialNumber(), activationKey, out format);
	}

	/// <summary>
	/// Uppercases the text with the invariant culture, removes one character, undoes the chunk
	/// shuffle, and removes another character. Empty text throws. The rest is parsed by the
	/// BigNumber string constructor with 35 as its second argument, then passed through btx with
	/// the serial key's public exponent and modulus.
	/// </summary>
	private BigNumber DecodeSerial(string text, RsaKey rsaKey)
	{
		text = text.ToUpper(CultureInfo.InvariantCulture);
		text = text.Replace(ResourceStrings.a("ᒖ"), ResourceStrings.a(""));
		text = ReverseSwapChunks(text);
		text = text.Replace(ResourceStrings.a("ᓃ"), ResourceStrings.a(""));
		if (text.Length == 0)
		{
			throw new ConfigException(ResourceStrings.a("ᒮᓈᒫᓊᓍᒼᓎᓛᓒᓊᓕᒷᓞᓖᓋᓎᓛ"));
		}
		BigNumber number = new BigNumber(text, 35);
		return number.btx(rsaKey.PublicExponent, rsaKey.Modulus);
	}
}
