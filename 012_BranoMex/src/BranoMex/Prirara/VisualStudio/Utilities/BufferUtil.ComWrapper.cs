// Written here: the symbol the editor meets for an element reached through COM interop (a type
// library's type or member): it wraps that element, Target (Wrapped), and shows its name.
// BufferUtil's go-to-definition, SelectTypeArgument and DocumentHolder read it.
global using ComWrapper = ComSupport.ComWrapper;

namespace ComSupport
{
	public sealed class ComWrapper : ڄ.Symbol
	{
		private readonly object target;

		public ComWrapper(object target)
		{
			this.target = target;
		}

		/// <summary>The wrapped element.</summary>
		public object Target
		{
			get { return target; }
		}

		/// <summary>The same as Target.</summary>
		public object Wrapped
		{
			get { return target; }
		}

		public string Name
		{
			get
			{
				ڄ.Symbol symbol = target as ڄ.Symbol;
				if (symbol != null)
					return symbol.Name;
				return target == null ? "" : target.ToString();
			}
		}
	}
}
