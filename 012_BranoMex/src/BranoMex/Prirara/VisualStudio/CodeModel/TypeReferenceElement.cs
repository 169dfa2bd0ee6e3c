/*
 * Describes a type declaration as a code-model type reference, computing IsGeneric, TypeKind and
 * the two name strings from the wrapped declaration on every read.
 */
using DTE = EnvDTE;
using DTE80 = EnvDTE80;
using DTECM = EnvDTE.vsCMElement;
using BranoMex.Prirara.CodeModel;
using BranoMex.Prirara.VisualStudio.Utilities;

namespace BranoMex.Prirara.VisualStudio.CodeModel
{
	public class TypeReferenceElement : BaseElement, DTE.CodeTypeRef, DTE80.CodeTypeRef2
	{
		ITypeDeclaration type;
		
		/// <summary>
		/// Either count above zero is enough, so a declaration with no generic instance parameters
		/// of its own but a NestingCount of 1 reports true.
		/// </summary>
		private bool GetIsGeneric()
		{
			return ( type.GenInstParamCount > 0 || type.NestingCount > 0 );
		}

		/// <summary>
		/// Primitive element types map directly. The signed 8-bit and unsigned 16, 32 and 64-bit
		/// cases use the DTE80 vsCMTypeRef2 values cast to vsCMTypeRef, since the older enum has no
		/// members for them.
		/// </summary>
		private DTE.vsCMTypeRef GetTypeKind()
		{
			switch( type.ElementType )
			{
				case Prirara.CodeModel.ElementType.ElementType_void: return EnvDTE.vsCMTypeRef.vsCMTypeRefVoid;
				case Prirara.CodeModel.ElementType.ElementType_bool: return EnvDTE.vsCMTypeRef.vsCMTypeRefBool;
				case Prirara.CodeModel.ElementType.ElementType_int8: return (DTE.vsCMTypeRef)DTE80.vsCMTypeRef2.vsCMTypeRefSByte;
				case Prirara.CodeModel.ElementType.ElementType_uint8: return EnvDTE.vsCMTypeRef.vsCMTypeRefByte;
				case Prirara.CodeModel.ElementType.ElementType_int16: return EnvDTE.vsCMTypeRef.vsCMTypeRefShort;
				case Prirara.CodeModel.ElementType.ElementType_uint16: return (DTE.vsCMTypeRef)DTE80.vsCMTypeRef2.vsCMTypeRefUnsignedShort;
				case Prirara.CodeModel.ElementType.ElementType_int32: return EnvDTE.vsCMTypeRef.vsCMTypeRefInt;
				case Prirara.CodeModel.ElementType.ElementType_uint32: return (DTE.vsCMTypeRef)DTE80.vsCMTypeRef2.vsCMTypeRefUnsignedInt;
				case Prirara.CodeModel.ElementType.ElementType_int64: return EnvDTE.vsCMTypeRef.vsCMTypeRefLong;
				case Prirara.CodeModel.ElementType.ElementType_uint64: return (DTE.vsCMTypeRef)DTE80.vsCMTypeRef2.vsCMTypeRefUnsignedLong;
				case Prirara.CodeModel.ElementType.ElementType_r4: return EnvDTE.vsCMTypeRef.vsCMTypeRefFloat;
				case Prirara.CodeModel.ElementType.ElementType_r8: return EnvDTE.vsCMTypeRef.vsCMTypeRefDouble;
				case Prirara.CodeModel.ElementType.ElementType_char: return EnvDTE.vsCMTypeRef.vsCMTypeRefChar;
				case Prirara.CodeModel.ElementType.ElementType_string: return EnvDTE.vsCMTypeRef.vsCMTypeRefString;
				case Prirara.CodeModel.ElementType.ElementType_object: return EnvDTE.vsCMTypeRef.vsCMTypeRefObject;
				default: {
						// Array is tested before unmanaged pointer, so a type flagged as both
						// reports Array, and a type that is neither, such as a class, reports
						// Other.
						if( type.IsArray ) return EnvDTE.vsCMTypeRef.vsCMTypeRefArray;
						if( type.IsUnmanagedPtr ) return EnvDTE.vsCMTypeRef.vsCMTypeRefPointer;
						return EnvDTE.vsCMTypeRef.vsCMTypeRefOther;
					}
			}
		}

		private void SetRank( int value )
		{
		}

		private int GetRank()
		{
			int rank = default( int );
			return rank;
		}

		private void SetElementType( DTE.CodeTypeRef value )
		{
		}

		private DTE.CodeTypeRef GetElementType()
		{
			DTE.CodeTypeRef elementType = default( DTE.CodeTypeRef );
			return elementType;
		}

		private void SetCodeType( DTE.CodeType value )
		{
		}

		private DTE.CodeType GetCodeType()
		{
			DTE.CodeType codeType = default( DTE.CodeType );
			return codeType;
		}

		/// <summary>
		/// AsString formats the name through TypeUtil.GetFullName, the same helper AttributeElement
		/// uses for attribute type names, while AsFullName returns the declaration's FullName as it
		/// stands.
		/// </summary>
		private string GetAsString() { return TypeUtil.GetFullName( type ); }
		private string GetAsFullName()
		{
			return type.FullName;
		}
		
		/// <summary>
		/// The declaration is stored once and every getter reads it again, so the results follow
		/// the declaration object's current state.
		/// </summary>
		public TypeReferenceElement( ProjectNode aProject, object Parent, ITypeDeclaration ft ) : base( aProject, Parent ) { type = ft; }

		public DTE.CodeTypeRef CreateArrayType( int Rank )
		{
			DTE.CodeTypeRef arrayType = default( DTE.CodeTypeRef );
			return arrayType;
		}

		#region CodeTypeRef methods

		public bool IsGeneric
		{
			get { return GetIsGeneric(); }
		}
		public DTE.vsCMTypeRef TypeKind
		{
			get { return GetTypeKind(); }
		}
		public int Rank
		{
			get { return GetRank(); }
			set { SetRank( value ); }
		}
		public DTE.CodeTypeRef ElementType
		{
			get { return GetElementType(); }
			set { SetElementType( value ); }
		}
		public DTE.CodeType CodeType
		{
			get { return GetCodeType(); }
			set { SetCodeType( value ); }
		}
		public string AsString
		{
			get { return GetAsString(); }
		}
		public string AsFullName
		{
			get { return GetAsFullName(); }
		}		
		#endregion
	}
}
