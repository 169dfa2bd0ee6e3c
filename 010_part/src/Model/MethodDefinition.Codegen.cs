namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>
    /// The temporaries the code generator declares while it emits a method body: a temporary is a
    /// local of the method (so the back end declares it with the others) that is handed back when the
    /// expression needing it is done, and handed out again for a later one of the same type.
    /// The codegen files name the pair AllocateTemp/ReleaseTemp, AddLocal/ReleaseLocal and AllocateTemp/ReleaseTemp.
    /// </summary>
    public partial class MethodDefinition
    {
        private List<int> freeTemps;

        public int AllocateTemp(TypeReference type)
        {
            if (freeTemps != null)
            {
                for (int i = 0; i < freeTemps.Count; i++)
                {
                    int index = freeTemps[i];
                    if (OverloadResolver.Compare(Locals[index].Type, type, false))
                    {
                        freeTemps.RemoveAt(i);
                        return index;
                    }
                }
            }
            int count = Locals.Count;
            Locals.AddItem("$temp" + count, "$TEMP" + count, type, ParameterMode.Positional);
            return count;
        }

        public void ReleaseTemp(int index)
        {
            if (index < 0)
                return;
            if (freeTemps == null)
                freeTemps = new List<int>();
            if (!freeTemps.Contains(index))
                freeTemps.Add(index);
        }

        public int AddLocal(TypeReference type) { return AllocateTemp(type); }
        public void ReleaseLocal(int index) { ReleaseTemp(index); }
        public int AllocTemp(TypeReference type) { return AllocateTemp(type); }
        public int Allocate(TypeReference type) { return AllocateTemp(type); }
        public void FreeTemp(int index) { ReleaseTemp(index); }
        /// <summary>ILMethods' name for the list the temporaries are declared in (Locals).</summary>
        public ItemList Temps { get { return Locals; } }

    }

    public partial class ConstantHandle
    {
        /// <summary>A read of the method's local at index (a temporary the code generator declared).</summary>
        public ConstantHandle(int index) : this()
        {
            LocalIndex = index;
        }
    }
}
