namespace AspectBinding
{
    /// <summary>
    /// Which passes an applied aspect takes part in (AttributeApplier.Flags, read by the parser's
    /// aspect attributes as AspectUsage): the interface and implementation pass of a type, method,
    /// field, event or property, set from the decorator interfaces the aspect type implements.
    /// </summary>
    [System.Flags]
    public enum AttributeFlags
    {
        None = 0,
        InterfaceFor = 1,
        MethodInterfaceFor = 2,
        FieldInterfaceFor = 4,
        EventInterfaceFor = 8,
        PropertyInterfaceFor = 16,
        ImplementationFor = 32,
        MethodImplementationFor = 64,
        EventImplementationFor = 128,
        PropertyImplementationFor = 256,
    }
}
