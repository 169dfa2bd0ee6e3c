namespace EditorSupport
{
    using BranoMex.Prirara.VisualStudio.Utilities;

    /// <summary>The fields PriraraSmartDots.cs reads and writes: the buffer of the code window the client marks.</summary>
    public partial class TextMarkerClient
    {
        private BufferUtil BufferUtil2;
    }

    /// <summary>The hovered marker item (Marker).</summary>
    public partial class SmartTagEventArgs
    {
        private MarkerItem marker;
    }
}
