/*
 * Enumerates an array's elements for the debugger through IEnumDebugPropertyInfo2. It keeps one
 * cursor and an element count that is read from the array object once, at construction. Next
 * builds a DebugArrayIndexObject for each position, asks it for property info with the stored
 * field flags, and advances the cursor. Skip and Reset move the same cursor, so mixed calls all
 * share one position.
 */
namespace DebugProperties
{
    using Microsoft.VisualStudio.Debugger.Interop;
    using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Hands out array elements one at a time, building a fresh DebugArrayIndexObject for each index on demand.
    /// </summary>
    internal class ArrayElementEnumerator : IEnumDebugPropertyInfo2
    {
        private ParsedExpression evaluator;
        private ArrayBounds bounds;
        private uint position;
        private uint count;
        private enum_DEBUGPROP_INFO_FLAGS fields;

        public ArrayElementEnumerator(ParsedExpression evaluator, ArrayBounds bounds, enum_DEBUGPROP_INFO_FLAGS fields)
        {
            this.evaluator = evaluator;
            this.bounds = bounds;
            this.fields = fields;
            // The count is fixed here; GetCount, Next and Skip never read the array's size again.
            this.bounds.arrayObject.GetCount(out this.count);
        }

        public int Clone(out IEnumDebugPropertyInfo2 enumerator)
        {
            // The clone starts at position zero, not at this enumerator's current position,
            // because the constructor does not copy it.
            enumerator = new ArrayElementEnumerator(this.evaluator, this.bounds, this.fields);
            return 0;
        }

        public int GetCount(out uint elementCount)
        {
            elementCount = this.count;
            return 0;
        }

        public int Next(uint requested, DEBUG_PROPERTY_INFO[] elements, out uint fetched)
        {
            // A request larger than the output buffer throws instead of returning an HRESULT.
            if (requested > elements.Length)
            {
                throw new COMException();
            }
            // fetched is cut back when the cursor reaches the end mid-loop. For example, at
            // position 3 of count 5 with 4 requested, two slots are filled, fetched becomes 2, and
            // S_OK is still returned.
            fetched = requested;
            for (uint i = 0; i < requested; i++)
            {
                if (this.position >= this.count)
                {
                    fetched = i;
                    break;
                }
                DebugArrayIndexObject item = new DebugArrayIndexObject(this.evaluator, this.bounds, this.position);
                DEBUG_PROPERTY_INFO[] asInfo = new DEBUG_PROPERTY_INFO[1];
                // evaluator.fArrIndex is passed as the radix argument; the info arrives in a
                // one-slot array and is copied into the caller's buffer.
                item.GetPropertyInfo((uint) this.fields, this.evaluator.fArrIndex, 0, null, 0, asInfo);
                elements[i] = asInfo[0];
                this.position++;
            }
            return 0;
        }

        public int Reset()
        {
            this.position = 0;
            return 0;
        }

        public int Skip(uint requested)
        {
            // Skipping past the end fails with E_FAIL and leaves the position unchanged, e.g.
            // position 2, count 5, skip 4; skipping exactly to the end (skip 3) succeeds.
            if ((this.position + requested) <= this.count)
            {
                this.position += requested;
            }
            else
            {
                return -2147467259;
            }
            return 0;
        }
    }
}
