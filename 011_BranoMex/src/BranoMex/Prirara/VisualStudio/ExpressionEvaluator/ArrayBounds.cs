/*
 * Holds the shape of a debuggee array and converts between per-dimension indices and the flat,
 * row-major element number; FormatIndex reverses FlattenIndex and adds the lower bounds back.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;

namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    internal class ArrayBounds
    {
        public PropertyBase parentValue;
        public IDebugArrayObject arrayObject;
        public IDebugField arrayField;
        public uint[] lowerBounds;
        public uint[] lengths;
        public uint dimensionCount;

        /// <summary>
        /// Scales the running value by each next length, then adds that dimension's offset from its
        /// lower bound, so indices {1,2} with lengths {2,3} and zero lower bounds give 1*3+2 = 5. A
        /// wrong rank or any offset past its length returns uint.MaxValue.
        /// </summary>
        public uint FlattenIndex(int[] indices)
        {
            if (indices.Length != lengths.Length)
            {
                return uint.MaxValue;
            }
            uint flat = 0;
            for (int dim = 0; dim < indices.Length; dim++)
            {
                if (dim != 0)
                {
                    flat *= lengths[dim];
                }
                uint offset = (uint)indices[dim];
                if (dim < lowerBounds.Length)
                {
                    offset -= lowerBounds[dim];
                }
                if (offset >= lengths[dim])
                {
                    return uint.MaxValue;
                }
                flat += offset;
            }
            return flat;
        }

        /// <summary>
        /// Peels the indices off with strides: flat 5 with lengths {2,3} and lower bounds {1,0}
        /// gives indices {1,2} and the text "[2,2]".
        /// </summary>
        public string FormatIndex(uint flatIndex)
        {
            int[] indices = new int[dimensionCount];
            for (int dim = 0; dim < dimensionCount; dim++)
            {
                uint stride = 1;
                for (int inner = dim + 1; inner < dimensionCount; inner++)
                {
                    stride *= lengths[inner];
                }
                indices[dim] = (int)(flatIndex / stride);
                flatIndex %= stride;
            }
            string text = "[";
            for (int dim = 0; dim < dimensionCount; dim++)
            {
                if (dim != 0)
                {
                    text += ",";
                }
                text += (indices[dim] + lowerBounds[dim]).ToString();
            }
            return text + "]";
        }
    }
}
