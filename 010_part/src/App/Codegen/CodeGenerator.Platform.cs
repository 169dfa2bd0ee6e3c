namespace App.Codegen
{
    using CoreModel;

    // What the expression emitters ask of the back end and of the emitted method under their own
    // names: the target platform's capabilities, the Result variable and the labels statements jump to.

    abstract partial class CodeGenerator
    {
        /// <summary>
        /// Whether the output can use a form (LinkKind). A .NET module can: RuntimeHelpers.InitializeArray
        /// fills an array of enum items from a blob as it does one of their underlying type, and a
        /// value type's constructor is called on its storage in place.
        /// </summary>
        public virtual bool Supports(LinkKind kind)
        {
            return true;
        }
    }

    internal partial class ModuleEmitter
    {
        /// <summary>The back end as the target platform its capabilities are asked of (Generator).</summary>
        public CodeGenerator Platform { get { return this.Generator; } }

        /// <summary>ILMethods' name for Platform.</summary>
        public CodeGenerator Target { get { return this.Generator; } }
    }

    public partial class EmitContext
    {
        /// <summary>
        /// The node the method's Result variable is read and written through (a local of the
        /// body), set by whoever starts the body; ExpressionPumper emits Result as it.
        /// </summary>
        public ExpressionNode ResultNode { get; set; }

        /// <summary>Where exit jumps to (the body's end, which returns Result); null: exit returns at once.</summary>
        public object ExitLabel { get; set; }

        /// <summary>Where break and continue jump to inside the innermost loop; null outside a loop.</summary>
        public object BreakLabel { get; set; }
        public object ContinueLabel { get; set; }

        /// <summary>
        /// How many try blocks and handlers enclose the statement emitted, and enclosed the innermost
        /// loop's start: a jump out of one is a leave.
        /// </summary>
        public int TryDepth { get; set; }
        public int LoopTryDepth { get; set; }

        /// <summary>
        /// In an iterator's MoveNext, the resume points of the block a yield resumes in (the body, or a
        /// try block with a finally part, at TryDepth ResumeDepth): each yield's number and where it goes on.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, object>> Resumes { get; set; }
        public int ResumeDepth { get; set; }

        private System.Collections.Generic.Dictionary<object, object> labels;

        /// <summary>The label a goto's target (a label statement) is marked with; made at the first use.</summary>
        public object GetLabel(object target)
        {
            if (labels == null)
                labels = new System.Collections.Generic.Dictionary<object, object>();
            object label;
            if (!labels.TryGetValue(target, out label))
            {
                label = Builder.GetCodeGen();
                labels[target] = label;
            }
            return label;
        }
    }
}
