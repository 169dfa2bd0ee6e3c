/*
 * Strong-name signs an assembly file and extracts public keys by calling the native StrongName
 * functions in mscoree.dll, with the key taken either from a key file's bytes or from a named key
 * container. On failure each operation adds a diagnostic to the given ValidatorBase, carrying the
 * native error text from GetStrongNameErrorMessage, and then throws. The two public-key readers
 * copy the unmanaged buffer that the API allocates into a managed array, then release it with
 * StrongNameFreeBuffer in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using Compiler;
using Core;
using CoreModel;
using Metadata;

class StrongNameSigner : IAssemblyResolver {
    [DllImport("mscoree.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    private static extern bool StrongNameGetPublicKey([MarshalAs(UnmanagedType.LPWStr)] string pwzKeyContainer, byte[] pbKeyBlob, uint cbKeyBlob, out IntPtr ppbPublicKeyBlob, out uint pcbPublicKeyBlob);

    [DllImport("mscoree.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    private static extern bool StrongNameFreeBuffer(IntPtr pbMemory);

    [DllImport("mscoree.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    private static extern int StrongNameErrorInfo();

    [DllImport("mscoree.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    private static extern bool StrongNameSignatureGeneration(
                    [MarshalAs(UnmanagedType.LPWStr)] string wszFilePath,
                    [MarshalAs(UnmanagedType.LPWStr)] string wszKeyContainer,
                    byte[] pbKeyBlob,
                    uint cbKeyBlob,
                    IntPtr ppbSignatureBlob,
                    out uint pcbSignatureBlob);

    /// <summary>
    /// Turns the last strong-name HRESULT into text: ThrowExceptionForHR throws for a failure code,
    /// and that exception's message is returned; a success code throws nothing, which yields
    /// "(Unknown)".
    /// </summary>
    private static String GetStrongNameErrorMessage() {
        try {
            System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(StrongNameErrorInfo());
            return "(Unknown)";
        } catch (Exception ex) {
            return ex.Message;
        }
    }

    public void WriteResource(ValidatorBase o, String fileName, String keyFile) {
        var signatureKey = StrongNameKeys.ReadFileBytes(o, keyFile);
        var signatureLen = default(UInt32);
        // A null container with the key bytes selects the key-file path, and IntPtr.Zero as the
        // signature pointer has the signature written into the file at fileName instead of being
        // returned.
        if (!StrongNameSignatureGeneration(fileName, null, signatureKey, (UInt32)signatureKey.Length, IntPtr.Zero, out signatureLen)) {
            o.AddDiagnostic(null, OpCode.SignWithKeyFileFailed, '"'+keyFile+"\": "+GetStrongNameErrorMessage());
            throw new Exception("Unable to sign assembly using key from file ");
        }
    }

    public void WriteManifest(ValidatorBase o, String fileName, String keyContainer) {
        var signatureLen = default(UInt32);
        // The key blob is null with length zero here, so the named key container supplies the
        // signing key.
        if (!StrongNameSignatureGeneration(fileName, keyContainer, null, 0, IntPtr.Zero, out signatureLen)) {
            o.AddDiagnostic(null, OpCode.SignWithKeyContainerFailed, '"'+keyContainer+"\": "+GetStrongNameErrorMessage());
            throw new Exception("Unable to sign assembly using key from key container ");
        }
    }

    public byte[] ReadResource(ValidatorBase o, String keyFile) {
        var pk = StrongNameKeys.ReadFileBytes(o, keyFile);
        if (pk.Length < 18) throw new Exception();

        // A blob already in that form is returned unchanged, which skips the native call and the
        // buffer it would allocate.
        if (pk[20] == 'R' && pk[21] == 'S' && pk[22] == 'A' && pk[23] == '1') // header indicates this is already a public key
   return pk;

        var pPublicKeyBlob = default(IntPtr);
        var publicKeySize = default(UInt32);
        if (!StrongNameGetPublicKey(null, pk, (UInt32)pk.Length, out pPublicKeyBlob, out publicKeySize)) {
            o.AddDiagnostic(null, OpCode.PublicKeyFromFileFailed, '"'+keyFile+"\": "+GetStrongNameErrorMessage());
            throw new Exception("Unable to load public key from file");
        }
        try {
            // publicKeySize is the byte count reported by the API; the unmanaged blob must be
            // copied because it is freed below.
            byte[] buffer = new Byte[ (int) publicKeySize];
            System.Runtime.InteropServices.Marshal.Copy(pPublicKeyBlob, buffer, 0, (int) publicKeySize);
            return buffer;
        } finally {
            StrongNameFreeBuffer(pPublicKeyBlob);
        }
    }

    public byte[] ReadManifest(ValidatorBase o, String keyContainer) {
        var pPublicKeyBlob = default(IntPtr);
        var publicKeySize = default(UInt32);
        // Same extraction as ReadResource, except that the key comes from the container and the
        // blob arguments are null and zero.
        if (!StrongNameGetPublicKey(keyContainer, null, 0, out pPublicKeyBlob, out publicKeySize)) {
            o.AddDiagnostic(null, OpCode.PublicKeyFromContainerFailed, '"'+keyContainer+"\": "+GetStrongNameErrorMessage());
            throw new Exception("Unable to load public key from key container, error");
        }
        try {
            byte[] buffer = new Byte[ (int) publicKeySize];
            System.Runtime.InteropServices.Marshal.Copy(pPublicKeyBlob, buffer, 0, (int) publicKeySize);
            return buffer;
        } finally {
            StrongNameFreeBuffer(pPublicKeyBlob);
        }
    }
}
