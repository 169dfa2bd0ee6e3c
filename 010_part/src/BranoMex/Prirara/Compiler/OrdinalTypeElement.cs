/*
 * Stores a ClassSymbol's declared type, ordinal, size, and start and end expression nodes as plain
 * settable values. SetType returns the same reference as DeclaredType, and IsSet is derived from
 * the ordinal.
 */
namespace BranoMex.Prirara.Compiler {
	using System;
	using CoreModel;

	public partial class OrdinalTypeElement : ClassSymbol {
		private TypeReference __DeclaredType;
		private int __Ordinal;
		private int __Size;
		private ExpressionNode __StartLocation;
		private ExpressionNode __EndLocation;

		public OrdinalTypeElement(object aToken, ValidatorBase aValidator) : base(aToken, aValidator) {
		}

		public TypeReference DeclaredType {
			get {
				return __DeclaredType;
			}
			set {
				__DeclaredType = value;
			}
		}
		public override TypeReference SetType {
			get {
				return __DeclaredType;
			}
		}
		public int Ordinal {
			get {
				return __Ordinal;
			}
			set {
				__Ordinal = value;
			}
		}
		public int Size {
			get {
				return __Size;
			}
			set {
				__Size = value;
			}
		}
		/// <summary>
		/// A zero ordinal counts as unset and maps to Int32.MaxValue. For example, Ordinal 3 gives
		/// 3, Ordinal 0 gives 2147483647, and negative ordinals pass through unchanged.
		/// </summary>
		public override int IsSet {
			get {
				if (__Ordinal != 0) {
					return __Ordinal;
				}
				return Int32.MaxValue;
			}
		}
		public ExpressionNode StartLocation {
			get {
				return __StartLocation;
			}
			set {
				__StartLocation = value;
			}
		}
		public ExpressionNode EndLocation {
			get {
				return __EndLocation;
			}
			set {
				__EndLocation = value;
			}
		}
	}
}
