namespace CoreModel
{
    /// <summary>The names TypeSynthesizer sets on the calls and methods it generates.</summary>
    public partial class CallNode
    {
        /// <summary>The type a constructor call creates (the same as InstantiatedType).</summary>
        public TypeReference CreatedType { get { return InstantiatedType; } set { InstantiatedType = value; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>A method whose body the runtime supplies (a delegate's BeginInvoke/EndInvoke): Flags RuntimeImplemented, as the parser marks a delegate's Invoke.</summary>
        public bool IsRuntimeManaged
        {
            get { return Flags == MethodFlags.RuntimeImplemented; }
            set
            {
                if (value)
                    Flags = MethodFlags.RuntimeImplemented;
                else if (Flags == MethodFlags.RuntimeImplemented)
                    Flags = MethodFlags.None;
            }
        }
    }
}
