/*
 * Declares the data shapes for a compressed archive: an exception type for key errors, a struct
 * for the archive-level header, a struct for each file's header, and a per-file info object.
 * EInvalidKey and TCompressedFileInfo carry TObject-style members (Free, ClassType, ClassName and
 * others) that hold no logic of their own. Each call is forwarded, with the instance or the
 * metaclass Self, to TObjectHelper or ExceptionHelper. TCompressHeader owns two char arrays, so a
 * new value needs __Initialize__ before those arrays are used, and a copied value needs CopyArrays
 * so two headers do not share one array.
 */
namespace Compress {
    using System;
    using System.Runtime.InteropServices;
    using Elrevia.Delphi;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl;
    
    
    // Unit Compress
    [TUnitName("Compress")]
    public partial class EInvalidKey : System.Exception {

        /// <summary>
        /// The Create* factories are static and take the metaclass Self instead of being
        /// constructors, so the exception class is chosen by the caller at run time; each returns
        /// whatever ExceptionHelper builds from the message, arguments and help context.
        /// </summary>
        [TMethod(4)]
        public static System.Exception CreateFmt(MetaEInvalidKey Self, [In] string Msg, [In] params object[] Args) {
            return ExceptionHelper.CreateFmt(Self, Msg, Args);
        }
        
        [TMethod(4)]
        public static System.Exception CreateHelp(MetaEInvalidKey Self, [In] string Msg, int AHelpContext) {
            return ExceptionHelper.CreateHelp(Self, Msg, AHelpContext);
        }
        
        [TMethod(4)]
        public static System.Exception CreateFmtHelp(MetaEInvalidKey Self, [In] string Msg, [In] object[] Args, int AHelpContext) {
            return ExceptionHelper.CreateFmtHelp(Self, Msg, Args, AHelpContext);
        }

        public void Free() {
            TObjectHelper.Free(this);
        }
        
        [return: TAliasType(typeof(MetaTObject))]
        public MetaTObject ClassType() {
            return TObjectHelper.ClassType(this);
        }
        
        [TMethod(4)]
        public static string ClassName(MetaEInvalidKey Self) {
            return TObjectHelper.ClassName(Self);
        }
        
        [TMethod(4)]
        public static bool ClassNameIs(MetaEInvalidKey Self, [In] string Name) {
            return TObjectHelper.ClassNameIs(Self, Name);
        }
        
        [TMethod(4)]
        [return: TAliasType(typeof(MetaTObject))]
        public static MetaTObject ClassParent(MetaEInvalidKey Self) {
            return TObjectHelper.ClassParent(Self);
        }
        
        [TMethod(4)]
        public static Type ClassInfo(MetaEInvalidKey Self) {
            return TObjectHelper.ClassInfo(Self);
        }
        
        [TMethod(4)]
        public static bool InheritsFrom(MetaEInvalidKey Self, MetaTObject AClass) {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }
        
        [TMethod(4)]
        public static System.Reflection.MemberInfo MethodAddress(MetaEInvalidKey Self, [In] string AName) {
            return TObjectHelper.MethodAddress(Self, AName);
        }
        
        [TMethod(4)]
        public static string MethodName(MetaEInvalidKey Self, System.Reflection.MemberInfo ACode) {
            return TObjectHelper.MethodName(Self, ACode);
        }
        
        public object FieldAddress([In] string AName) {
            return TObjectHelper.FieldAddress(this, AName);
        }
        
        /// <summary>
        /// Message is passed by ref, so a value that TObjectHelper.Dispatch assigns to it is seen
        /// by the caller.
        /// </summary>
        public void Dispatch(ref object Message) {
            TObjectHelper.Dispatch(this, ref Message);
        }
        
        /// <summary>
        /// These three are the usual System.Exception constructors, so EInvalidKey can also be
        /// created and wrapped like any other .NET exception.
        /// </summary>
        public EInvalidKey() {
        }
        
        public EInvalidKey(string message) : base(message) {
        }
        
        public EInvalidKey(string message, System.Exception innerException) : base(message, innerException) {
        }
    }
    
    [StructLayout(LayoutKind.Auto)]
    [TUnitName("Compress")]
    public struct TCompressHeader {
        /// <summary>
        /// Both arrays stay null until __Initialize__ runs, because a struct's default value leaves
        /// array fields null.
        /// </summary>
        public AnsiChar[] ComId;
        
        public AnsiChar[] ComMethodId;
        
        public long Fullsize;
        
        public TCompressArchiveType ArchiveType;
        
        public int Checksum;
        
        /// <summary>
        /// Locked is an int here and in TCompressedFileHeader, while TCompressedFileInfo holds it
        /// as a bool.
        /// </summary>
        public int Locked;
        
        /// <summary>
        /// Allocates ComMethodId with three elements and ComId with five; calling it again replaces
        /// both arrays and drops whatever they held.
        /// </summary>
        public void __Initialize__() {
            this.ComMethodId = new AnsiChar[3];
            this.ComId = new AnsiChar[5];
        }
        
        /// <summary>
        /// Assigning a struct copies only the array references, so after a copy this clones both
        /// arrays to give the copy its own storage; on a value whose __Initialize__ never ran,
        /// Clone is called on null and throws NullReferenceException.
        /// </summary>
        public void CopyArrays() {
            this.ComMethodId = ((Elrevia.Delphi.AnsiChar[])(this.ComMethodId.Clone()));
            this.ComId = ((Elrevia.Delphi.AnsiChar[])(this.ComId.Clone()));
        }
    }
    
    [StructLayout(LayoutKind.Auto)]
    [TUnitName("Compress")]
    public struct TCompressedFileHeader {
        /// <summary>
        /// As a short, FileNameLength can hold at most 32767.
        /// </summary>
        public short FileNameLength;
        
        public int DateTime;
        
        public short Attributes;
        
        /// <summary>
        /// Fullsize and CompressedSize are 64-bit, so sizes beyond the int range fit, while
        /// Checksum and DateTime stay 32-bit.
        /// </summary>
        public long Fullsize;
        
        public long CompressedSize;
        
        public TCompressionMethod CompressedMode;
        
        public int Checksum;
        
        public int Locked;
    }
    
    [TUnitName("Compress")]
    public partial class TCompressedFileInfo {
        /// <summary>
        /// Holds the same per-file values as TCompressedFileHeader without FileNameLength, adding a
        /// 64-bit Position field.
        /// </summary>
        public int Datetime;
        
        public short Attributes;
        
        public long Fullsize;
        
        public long CompressedSize;
        
        public TCompressionMethod CompressedMode;
        
        public int Checksum;
        
        public long Position;
        
        public bool Locked;

        /// <summary>
        /// Free and the members below forward to TObjectHelper in the same way as in EInvalidKey.
        /// </summary>
        public void Free() {
            TObjectHelper.Free(this);
        }
        
        [return: TAliasType(typeof(MetaTObject))]
        public MetaTObject ClassType() {
            return TObjectHelper.ClassType(this);
        }
        
        [TMethod(4)]
        public static string ClassName(MetaTCompressedFileInfo Self) {
            return TObjectHelper.ClassName(Self);
        }
        
        [TMethod(4)]
        public static bool ClassNameIs(MetaTCompressedFileInfo Self, [In] string Name) {
            return TObjectHelper.ClassNameIs(Self, Name);
        }
        
        [TMethod(4)]
        [return: TAliasType(typeof(MetaTObject))]
        public static MetaTObject ClassParent(MetaTCompressedFileInfo Self) {
            return TObjectHelper.ClassParent(Self);
        }
        
        [TMethod(4)]
        public static Type ClassInfo(MetaTCompressedFileInfo Self) {
            return TObjectHelper.ClassInfo(Self);
        }
        
        [TMethod(4)]
        public static bool InheritsFrom(MetaTCompressedFileInfo Self, MetaTObject AClass) {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }
        
        [TMethod(4)]
        public static System.Reflection.MemberInfo MethodAddress(MetaTCompressedFileInfo Self, [In] string AName) {
            return TObjectHelper.MethodAddress(Self, AName);
        }
        
        [TMethod(4)]
        public static string MethodName(MetaTCompressedFileInfo Self, System.Reflection.MemberInfo ACode) {
            return TObjectHelper.MethodName(Self, ACode);
        }
        
        public object FieldAddress([In] string AName) {
            return TObjectHelper.FieldAddress(this, AName);
        }
        
        public void Dispatch(ref object Message) {
            TObjectHelper.Dispatch(this, ref Message);
        }
    }
}
