/*
 * Models a type reference as a TypeReference whose Kind is always Reference and which never has a
 * method scope. It carries a target statement element, a parent reference and a marker flag, all
 * of which other code sets after construction.
 */
namespace BranoMex.Prirara.Compiler {
	using System.Windows.Forms;
	using CoreModel;

	public partial class ForwardTypeSymbol : TypeReference {
		private IStatementElement __Target;
		private TypeReference __Parent;
		private bool __IsMarked;

		public ForwardTypeSymbol(object aToken, OverloadResolver aResolver) : base(aToken, aResolver) {
		}

		public override TypeKind Kind {
			get {
				return TypeKind.Reference;
			}
		}
		public override bool HasMethodScope {
			get {
				return false;
			}
		}

		public IStatementElement Target {
			get {
				return __Target;
			}
			set {
				__Target = value;
			}
		}

		public TypeReference Parent {
			get {
				return __Parent;
			}
			set {
				__Parent = value;
			}
		}
		/// <summary>
		/// Returns the bare Name with no qualification, so setting Parent does not add a prefix to
		/// the full name.
		/// </summary>
		public override string FullName {
			get {
				return Name;
			}
		}

		/// <summary>The scope the reference was written in, where it is resolved (TypeResolver.LookupTypeByName sets it).</summary>
		public ResolutionContext Compiler { get; set; }

		public bool IsMarked {
			get {
				return __IsMarked;
			}
			set {
				__IsMarked = value;
			}
		}
	}
}
