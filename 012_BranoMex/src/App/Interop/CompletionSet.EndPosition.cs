namespace App.Interop
{
    /// <summary>
    /// The completion set keeps no extent of its own: GetInitialExtent reads it from the cursor.
    /// updateCompletionEndPosition takes the text up to the cursor again (lineTo, as getList
    /// reads it) once the cursor has moved while the status was being updated, and ends that
    /// update; the view then asks for the extent again (UCS_NAMESCHANGED).
    /// </summary>
    public partial class CompletionSet
    {
        public void updateCompletionEndPosition()
        {
            lineTo = getLineTo(BufferUtil2.Cursor.Position).ToLower();
            updatingStatus = false;
        }
    }
}
