namespace EditorSupport
{
    /// <summary>A smart-tag marker was hovered (TextMarkerClient.HoverMarker; the actions mark what they offer).</summary>
    public delegate void NotifyEventHandler(object sender, SmartTagEventArgs e);

    /// <summary>A marker client was created (TextMarkerClient.InstanceCreated; each smart-tag action registers with it).</summary>
    public delegate void ErrorCallback(TextMarkerClientEventArgs e);

    /// <summary>The caret moved in a code window (CodeWindowFilter.CaretMoved).</summary>
    public delegate void FileChangedHandler(object sender, global::CaretPositionEventArgs e);
}
