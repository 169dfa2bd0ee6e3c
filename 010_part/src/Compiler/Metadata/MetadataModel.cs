/*
 * Defines three metadata node kinds and a bundle of per-module services. Each node class passes
 * its own fixed TokenKind and the given owner to the MetadataNode base constructor, and stores one
 * or two plain values behind get/set properties. CloneInto builds a fresh node of the same class
 * under a caller-supplied owner and copies those values field by field. ServiceBundle creates its
 * four services from one ModuleScope and exposes them read-only.
 */
namespace Compiler.Metadata
{
    public sealed class LeveledNode : MetadataNode
    {
        private int level;
        private TokenKind category;

        public int Level
        {
            get
            {
                return this.level;
            }
            set
            {
                this.level = value;
            }
        }

        public TokenKind Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.category = value;
            }
        }

        /// <summary>
        /// The kind is fixed at Token30, and Level and Category keep their default values (zero and
        /// the enum default) until set.
        /// </summary>
        public LeveledNode(MetadataOwner owner) : base(TokenKind.Token30, owner)
        {
        }

        /// <summary>
        /// The copy belongs to the owner passed in, not to this node's owner, so a node can be
        /// duplicated into another owner.
        /// </summary>
        public override MetadataNode CloneInto(MetadataOwner owner)
        {
            LeveledNode result = new LeveledNode(owner);
            result.level = this.level;
            result.category = this.category;
            return result;
        }
    }

    public sealed class IndexedNode : MetadataNode
    {
        private int index;

        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        /// <summary>
        /// Index starts at zero, and the kind is fixed at Token23.
        /// </summary>
        public IndexedNode(MetadataOwner owner) : base(TokenKind.Token23, owner)
        {
        }

        public override MetadataNode CloneInto(MetadataOwner owner)
        {
            IndexedNode result = new IndexedNode(owner);
            result.index = this.index;
            return result;
        }
    }

    public sealed class TargetedNode : MetadataNode
    {
        private ErrorCode target;

        public ErrorCode Target
        {
            get
            {
                return this.target;
            }
            set
            {
                this.target = value;
            }
        }

        /// <summary>
        /// Target keeps the ErrorCode default until assigned.
        /// </summary>
        public TargetedNode(MetadataOwner owner) : base(TokenKind.Token29, owner)
        {
        }

        public override MetadataNode CloneInto(MetadataOwner owner)
        {
            TargetedNode result = new TargetedNode(owner);
            result.target = this.target;
            return result;
        }
    }

    internal sealed class ServiceBundle
    {
        private IStore store;
        private CounterSet counters;
        private RuleSet rules;
        private ItemList items;

        public IStore Store
        {
            get
            {
                return this.store;
            }
        }

        public CounterSet Counters
        {
            get
            {
                return this.counters;
            }
        }

        public RuleSet Rules
        {
            get
            {
                return this.rules;
            }
        }

        /// <summary>
        /// Callers get the ItemList only through the IOperatorFactory type.
        /// </summary>
        public IOperatorFactory Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// All four services share the same scope, and with no setters they cannot be replaced
        /// after construction.
        /// </summary>
        public ServiceBundle(ModuleScope scope)
        {
            this.store = new global::Store(scope);
            this.counters = new CounterSet(scope);
            this.rules = new RuleSet(scope);
            this.items = new ItemList(scope);
        }
    }
}
