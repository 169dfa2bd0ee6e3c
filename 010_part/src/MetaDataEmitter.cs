/*
 * Answers metadata-import queries against a PEFile by turning a token into its metadata item and
 * copying that item's name into a buffer the caller supplies. GetFullName builds the dotted name
 * and recurses through enclosing types, where TypeReference is an alias for NestedClassRef.
 * GetTypeDefProps reads through array types to their element type, and for a generic parameter it
 * reports the owner's token and the parameter's index. GetMethodProps covers attribute constructor
 * references only. GetTokenFromTypeSpec gives the token of a nested reference's or specification's
 * enclosing type.
 */
using System;
using BranoMex.Prirara.PERWAPI;
using TypeReference = BranoMex.Prirara.PERWAPI.NestedClassRef;

internal class MetaDataEmitter : IMetaDataEmit, IMetaDataImport
{
    private PEFile peFile;

    public MetaDataEmitter(PEFile file)
    {
        peFile = file;
    }

    /// <summary>
    /// For a nested reference Inner inside Outer in namespace N, the recursion first yields
    /// "N.Outer" and then appends ".Inner". An item with no namespace yields its bare name.
    /// </summary>
    private string GetFullName(MetaDataItem item)
    {
        if (item is TypeReference)
            return GetFullName(((TypeReference)item).GetEnclosingType()) + "." + item.Name;
        else if (item is TypeSpecification)
            return GetFullName(((TypeSpecification)item).GetEnclosingType()) + "." + item.Name;
        else if (String.IsNullOrEmpty(item.NameSpace))
            return item.Name;
        else
            return item.NameSpace + "." + item.Name;
    }

    public uint GetTypeDefProps(uint token, nint nameBuffer, uint bufferLength, out uint nameLength, ref uint flags)
    {
        MetaDataItem member = peFile.MetaData.GetItem(token) as MetaDataItem;
        if (member == null)
            throw new NotSupportedException();
        // An array is reported under its element type's name. An element that is not a
        // MetaDataItem throws, as an unknown token does.
        if (member is ArrayBaseType)
        {
            member = ((ArrayBaseType)member).GetElementType() as MetaDataItem;
            if (member == null)
                throw new NotSupportedException();
        }
        // For "Foo", s is "Foo\0" and nameLength is 4. With bufferLength 10, it drops to 4, so the
        // name and its terminator are copied; a buffer too short for them takes one character less.
        string s = GetFullName(member) + "\0";
        nameLength = (uint)s.Length;
        if (nameLength <= bufferLength)
            bufferLength = nameLength;
        else if (bufferLength > 0)
            bufferLength -= 1;

        if (bufferLength > 0)
            System.Runtime.InteropServices.Marshal.Copy(s.ToCharArray(), 0, nameBuffer, (int)bufferLength);

        // For a generic parameter, flags carries its index and the return value is its owner's
        // token. For any other type, both are 0.
        if (member is GenericParamType)
        {
            flags = (uint)((GenericParamType)member).GetIndex();
            member = ((GenericParamType)member).Owner;
            return member.GetToken();
        }
        else
        {
            flags = 0;
            return 0;
        }
    }

    /// <summary>
    /// Any token that is not an attribute constructor reference returns zero outputs and writes
    /// nothing to the buffer. The attributes, signature, signatureLength and codeRva pointers are
    /// never written.
    /// </summary>
    public uint GetMethodProps(uint token, out uint parentToken, nint nameBuffer, uint bufferLength, out uint nameLength, nint attributes, nint signature, nint signatureLength, nint codeRva)
    {
        AttributeConstructorRef member = peFile.MetaData.GetItem(token) as AttributeConstructorRef;

        if (member == null)
        {
            parentToken = 0;
            nameLength = 0;
            return 0;
        }
        else
        {
            string s = member.MemberName + "\0";
            parentToken = ((MetaDataItem)member.GetParent()).GetToken();
            nameLength = (uint)s.Length;
            // For "Invoke\0" (7 chars) and bufferLength 20, 7 chars are copied. nameLength is then
            // cut to 6 and leaves out the terminator, unlike GetTypeDefProps. When the buffer is 7
            // or shorter, all of it is filled.
            if (nameLength < bufferLength)
                bufferLength = nameLength;
            nameLength -= 1;

            if (bufferLength > 0)
                System.Runtime.InteropServices.Marshal.Copy(s.ToCharArray(), 0, nameBuffer, (int)bufferLength);

            return 0;
        }
    }

    public uint GetTokenFromTypeSpec(uint token)
    {
        MetaDataItem reference = peFile.MetaData.GetItem(token) as MetaDataItem;
        // Other item kinds, and a reference with no enclosing type, return 0.
        if (reference is TypeReference)
            reference = ((TypeReference)reference).GetEnclosingType();
        else if (reference is TypeSpecification)
            reference = ((TypeSpecification)reference).GetEnclosingType();
        else
            return 0;

        if (reference == null)
            return 0;

        return reference.GetToken();
    }
}
