// Written here from its callers (DocumentHolder.Attach, SelectTypeArgument, BufferUtil's
// GetDefinitionNode): a symbol that stands for another one it wraps. The wrapped symbol is read as
// Target and as Wrapped; a wrapped type takes no generic argument list.
// DocumentHolder and BufferUtil name it without importing ComSupport.
global using ComSupport;

namespace ComSupport
{
    public class ComWrapper : CoreModel.Symbol
    {
        private readonly object target;

        public ComWrapper(object target)
        {
            this.target = target;
        }

        /// <summary>The wrapped symbol.</summary>
        public object Target { get { return target; } }

        /// <summary>The same as Target.</summary>
        public object Wrapped { get { return target; } }

        public string Name
        {
            get
            {
                CoreModel.Symbol symbol = target as CoreModel.Symbol;
                return symbol != null ? symbol.Name : null;
            }
        }
    }
}
