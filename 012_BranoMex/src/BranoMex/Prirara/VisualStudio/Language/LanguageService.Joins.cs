// The language service's breakpoint check calls a text-lines filter's member-span lookups under
// the names ࡤ (in the buffer the filter highlights) and __n8a24d970f24a944c93550ba2 (a position
// of the buffer it collapses, mapped first): the filter's TryGetMemberSpan and TryMapMemberSpan.
namespace BranoMex.Prirara.VisualStudio.Language
{
    using App.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;

    internal static class TextLinesFilterJoins
    {
        extension(ITextLinesFilter filter)
        {
            /// <summary>The span of the member at position (TryGetMemberSpan).</summary>
            public bool ࡤ(SyntaxTree.TextPosition position, ref TextSpan span)
            {
                return filter.TryGetMemberSpan(position, ref span);
            }

            /// <summary>The span of the member at a position of the collapsed buffer (TryMapMemberSpan).</summary>
            public bool __n8a24d970f24a944c93550ba2(SyntaxTree.TextPosition position, ref TextSpan span)
            {
                return filter.TryMapMemberSpan(position, ref span);
            }
        }
    }
}
