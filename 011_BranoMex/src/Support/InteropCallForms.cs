using Microsoft.VisualStudio.Debugger.Interop;

/// <summary>
/// The evaluator calls these debugger members in the older interop's form (flags and kinds as
/// plain numbers); each call is passed on to the served member with the typed value.
/// </summary>
internal static class InteropCallForms
{
    public static int GetKind(this IDebugField field, out uint kind)
    {
        var kinds = new enum_FIELD_KIND[1];
        int hr = field.GetKind(kinds);
        kind = (uint)kinds[0];
        return hr;
    }

    public static int EnumFields(this IDebugContainerField container, uint kindFilter, uint modifiersFilter, string nameFilter, NAME_MATCH nameMatch, out IEnumDebugFields fields)
    {
        return container.EnumFields((enum_FIELD_KIND)kindFilter, (enum_FIELD_MODIFIERS)modifiersFilter, nameFilter, nameMatch, out fields);
    }

    public static int CreatePrimitiveObject(this IDebugFunctionObject function, uint objectType, out IDebugObject result)
    {
        return function.CreatePrimitiveObject((enum_OBJECT_TYPE)objectType, out result);
    }
}
