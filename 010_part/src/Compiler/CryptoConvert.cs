/*
 * Handles strong-name keys behind one static facade. StrongNameKeys picks an IAssemblyResolver on
 * first use and forwards each call to it: MonoStrongNameKeys when the runtime has System.MonoType,
 * StrongNameSigner otherwise. Relative key paths are resolved against the message's ScopeName
 * before the public key is read or an assembly is signed. Failures are recorded on the
 * ValidatorBase as diagnostics before an exception leaves. MonoStrongNameKeys reaches
 * Mono.Security only through reflection, loading the assembly and its types lazily and caching
 * them in fields.
 */
namespace Compiler;

using System;
using Core;
using CoreModel;
using global::Metadata;
using System.Reflection;

public sealed class StrongNameKeys
{
    /// <summary>
    /// Chosen once by SelectImplementation and kept for the life of the process.
    /// </summary>
    private static IAssemblyResolver implementation;

    #region Own
    /// <summary>
    /// Gets the wrapped implementation, choosing it on first use.
    /// </summary>
    /// <value>The wrapped implementation.</value>
    private static IAssemblyResolver Implementation
    {
        get
        {
            if (implementation == null)
            {
                SelectImplementation();
            }
            return implementation;
        }
    }

    /// <summary>
    /// Reads the whole key file.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="keyFileName">Name of the key file.</param>
    /// <returns>The contents of the key file.</returns>
    public static byte[] ReadFileBytes(ValidatorBase message, string keyFileName)
    {
        // Reads the whole file into one array sized by the stream length. On any failure it adds a
        // KeyFileNotReadable diagnostic and then rethrows the original exception with its stack.
        try
        {
            byte[] buffer;
            using (System.IO.FileStream keyPairFile = new System.IO.FileStream(keyFileName, System.IO.FileMode.Open,
                   System.IO.FileAccess.Read))
            {
                buffer = new byte[keyPairFile.Length];
                keyPairFile.Read(buffer, 0, buffer.Length);
            }
            return buffer;
        }
        catch
        {
            message.AddDiagnostic(null, OpCode.KeyFileNotReadable, keyFileName);
            throw;
        }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Determines which implementation to use and sets over.
    /// </summary>
    private static void SelectImplementation()
    {
        // Type.GetType returns null when the name cannot be resolved, so a non-null result means
        // the running class library defines System.MonoType.
        if (Type.GetType("System.MonoType") != null)
        {
            implementation = new MonoStrongNameKeys();
        }
        else
        {
            implementation = new StrongNameSigner();
        }
    }

    /// <summary>
    /// Private, so the class is used only through its static members.
    /// </summary>
    private StrongNameKeys()
    { }

    /// <summary>
    /// Gets the public key blob from the key pair file.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="keyPairFile">The key pair file.</param>
    /// <returns></returns>
    public static byte[] GetPublicKeyBlob(ValidatorBase message, string keyPairFile)
    {
        // A rooted path is used as is. A relative one is combined with ScopeName, so "key.snk"
        // with a ScopeName of "C:\proj" becomes "C:\proj\key.snk".
        if (!System.IO.Path.IsPathRooted(keyPairFile))
        {
            keyPairFile = System.IO.Path.Combine(message.ScopeName, keyPairFile);
        }
        return Implementation.ReadResource(message, keyPairFile);
    }

    /// <summary>
    /// Gets the public key and token.
    /// </summary>
    /// <returns></returns>
    public static byte[] LoadKeyPair(ValidatorBase message, string keyPairFile)
    {
        return Implementation.ReadManifest(message, keyPairFile);
    }

    /// <summary>
    /// Signs the the file with the strong name key.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="keyPairFile">The key pair file.</param>
    public static void SignAssembly(ValidatorBase message, string fileName, string keyPairFile)
    {
        if (!System.IO.Path.IsPathRooted(keyPairFile))
        {
            keyPairFile = System.IO.Path.Combine(message.ScopeName, keyPairFile);
        }
        Implementation.WriteResource(message, fileName, keyPairFile);
    }

    /// <summary>
    /// Verifies the specified message.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="keyFileName">Name of the key file.</param>
    public static void VerifyAssembly(ValidatorBase message, string fileName, string keyFileName)
    {
        Implementation.WriteManifest(message, fileName, keyFileName);
    }
    #endregion
}

class MonoStrongNameKeys : IAssemblyResolver
{
    #region Constructors
    public MonoStrongNameKeys()
    {
    }
    #endregion

    private Assembly monoSecurity;
    private Type cryptoConvertType;
    private Type strongNameType;

    private Assembly MonoSecurity
    {
        get
        {
            if (monoSecurity == null)
            {
                // Loaded by partial name on first use and cached.
                monoSecurity = System.Reflection.Assembly.LoadWithPartialName("Mono.Security");
            }
            return monoSecurity;
        }
    }
    private Type CryptoConvertType
    {
        get
        {
            if (cryptoConvertType == null)
            {
                // throwOnError is true, so a missing type raises TypeLoadException instead of
                // returning null.
                cryptoConvertType = MonoSecurity.GetType("Mono.Security.Cryptography.CryptoConvert", true, false);
            }
            return cryptoConvertType;
        }
    }
    private Type StrongNameType
    {
        get
        {
            if (strongNameType == null)
            {
                strongNameType = MonoSecurity.GetType("Mono.Security.StrongName", true, false);
            }
            return strongNameType;
        }
    }

    /// <summary>
    /// Passes the raw file bytes to the static CryptoConvert.FromCapiKeyBlob through reflection.
    /// Read errors have already been reported by ReadFileBytes.
    /// </summary>
    private System.Security.Cryptography.RSA LoadRsaKey(ValidatorBase message, string keyFileName)
    {
        return (System.Security.Cryptography.RSA)CryptoConvertType.InvokeMember("FromCapiKeyBlob",
          System.Reflection.BindingFlags.InvokeMethod |
          System.Reflection.BindingFlags.Static
                        | System.Reflection.BindingFlags.Public, null, null, new object[] { StrongNameKeys.ReadFileBytes(message, keyFileName) });
    }

    public byte[] ReadResource(ValidatorBase message, string keyPairFile)
    {

        // Exports the public part of the loaded key as a CAPI blob through
        // CryptoConvert.ToCapiPublicKeyBlob.
        byte[] key
          = (byte[])CryptoConvertType.InvokeMember("ToCapiPublicKeyBlob",
          System.Reflection.BindingFlags.InvokeMethod |
          System.Reflection.BindingFlags.Static
                        | System.Reflection.BindingFlags.Public, null, null, new object[] { LoadRsaKey(message, keyPairFile) });
        // Prepends a 12-byte header: eight fixed bytes, then the blob length as a little-endian
        // 32-bit value. For example, a 148-byte blob gives a 160-byte result whose bytes 8 to 11
        // are 148, 0, 0, 0.
        byte[] buffer2 = new byte[key.Length + 12];
        System.Array.Copy((Array)key, 0, (Array)buffer2, 12, key.Length);
        buffer2[0] = 0;
        buffer2[1] = 36;
        buffer2[2] = 0;
        buffer2[3] = 0;
        buffer2[4] = 4;
        buffer2[5] = 128;
        buffer2[6] = 0;
        buffer2[7] = 0;
        buffer2[8] = (byte)key.Length;
        buffer2[9] = (byte)(key.Length >> 8);
        buffer2[10] = (byte)(key.Length >> 16);
        buffer2[11] = (byte)(key.Length >> 24);
        return buffer2;
    }

    public byte[] ReadManifest(ValidatorBase message, string keyPairFile)
    {
        throw new Exception();
    }

    /// <summary>
    /// Builds a Mono.Security StrongName from the RSA key and calls its Sign on the file. A false
    /// return is turned into an exception so it takes the same path as a thrown one. That path adds
    /// a SigningFailed diagnostic carrying the key path and exception text, then throws a new
    /// Exception with a fixed message and no inner exception.
    /// </summary>
    public void WriteResource(ValidatorBase message, string fileName, string keyPairFile)
    {
        try
        {
            object instance;
            instance = System.Activator.CreateInstance(StrongNameType, new object[] { LoadRsaKey(message, keyPairFile) });
            if (!(bool)StrongNameType.InvokeMember("Sign",
                System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public,
                   null, instance, new object[] { fileName }))
                throw new Exception();
        }
        catch (Exception ex)
        {
            message.AddDiagnostic(null, OpCode.SigningFailed, keyPairFile + " " + ex.ToString());
            throw new Exception("Unable to sign assembly using key from file");
        }
    }

    public void WriteManifest(ValidatorBase message, string fileName, string keyFileName)
    {
        throw new Exception();
    }
}
