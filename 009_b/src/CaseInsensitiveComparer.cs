[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal class CaseInsensitiveComparer : System.Collections.IComparer, System.Collections.IHashCodeProvider {
    /// <summary>
    /// Hashes the lower-invariant text so that keys differing only in case land in the same bucket,
    /// matching Compare. A null value throws.
    /// </summary>
    public int GetHashCode(object value) {
        return value.ToString().ToLowerInvariant().GetHashCode();
    }

    /// <summary>
    /// Compares CodeCompletion.XmlMemberDoc ids or plain strings without regard to case. Anything else, or a null id,
    /// gives -1, so such a pair never compares as equal.
    /// </summary>
    public int Compare(object x, object y) {
        string left = "";
        string right = "";
        if (x is BranoMex.Prirara.CodeModel.XmlMemberDoc) left = ((BranoMex.Prirara.CodeModel.XmlMemberDoc)x).MemberId;
        else if (x is string) left = (string)x;
        else return -1;
        if (y is BranoMex.Prirara.CodeModel.XmlMemberDoc) right = ((BranoMex.Prirara.CodeModel.XmlMemberDoc)y).MemberId;
        else if (y is string) right = (string)y;
        else return -1;
        if (left == null || right == null) return -1;
        return string.Compare(left, right, System.StringComparison.InvariantCultureIgnoreCase);
    }
}
