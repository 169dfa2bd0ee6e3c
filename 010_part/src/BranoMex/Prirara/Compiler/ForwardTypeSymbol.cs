namespace BranoMex.Prirara.Compiler {
	using System.Windows.Forms;

	public class ForwardTypeSymbol : Symbol {
		private IStatementElement __Target;
		private Symbol __Parent;
		private bool __IsMarked;

		public ForwardTypeSymbol(object aToken, OverloadResolver aResolver) : base(aToken, aResolver) {
		}

		public override ElementKind Kind {
			get {
				return ElementKind.Reference;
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

		public Symbol Parent {
			get {
				return __Parent;
			}
			set {
				__Parent = value;
			}
		}
		/// <summary>
		/// Returns the bare Name without qualifying it by Parent, so same-named forward types under
		/// different parents share one full name.
		/// </summary>
		public override string FullName {
			get {
				return Name;
			}
		}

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
