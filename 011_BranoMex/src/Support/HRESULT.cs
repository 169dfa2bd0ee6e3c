/// <summary>
/// The COM result codes the property classes return.
/// </summary>
internal static class HRESULT
{
    public const int S_OK = 0;
    public const int E_NOTIMPL = unchecked((int)0x80004001);
    public const int E_FAIL = unchecked((int)0x80004005);
}
