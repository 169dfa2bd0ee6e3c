using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// How an activation key is written: which serial key signs it and how long it is. Each key has
/// eight groups.
/// </summary>
internal enum KeyFormat
{
    Short = 0,
    Medium = 1,
    Long = 2,
    Numeric = 3
}

/// <summary>
/// Key documents and activation keys. An activation key carries a 30-bit code and a check of the
/// text it was made for (the licence's serial number), signed with the private half of one of
/// the serial keys, written in base 35 and read back by DecodeSerial.
/// </summary>
internal sealed partial class LicenseSigner
{
    private const int KeyGroups = 8;

    private static readonly int[] GroupSizes = new int[] { 2, 3, 4, 8 };

    /// <summary>
    /// The key document LoadDocument reads: the RSA key, the private parts when asked, and the
    /// serial keys whose bit is set in serialKeyMask (bit 0: 32 bits ... bit 3: 160 bits).
    /// </summary>
    private XmlDocument CreateKeyDocument(bool includePrivate, int serialKeyMask)
    {
        if (!initialized)
        {
            Initialize(generateKey: true);
        }
        XmlDocument document = new XmlDocument();
        XmlElement root = document.CreateElement(ResourceStrings.a("ᒼᓒᓐᓗᓒᓗᓐᒴᓎᓢ"));
        root.SetAttribute(ResourceStrings.a("ᓟᓎᓛᓜᓒᓘᓗ"), Version.ToString());
        document.AppendChild(root);
        XmlElement rsa = document.CreateElement(ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎ"));
        root.AppendChild(rsa);
        AppendValue(rsa, ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒶᓘᓍᓞᓕᓞᓜ"), key.Modulus);
        AppendValue(rsa, ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒮᓡᓙᓘᓗᓎᓗᓝ"), key.PublicExponent);
        if (includePrivate)
        {
            AppendValue(rsa, ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒹ"), key.PrimeP);
            AppendValue(rsa, ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒺ"), key.PrimeQ);
            AppendValue(rsa, ResourceStrings.a("ᒻᒼᒪᒴᓎᓢᒿᓊᓕᓞᓎᒘᒭ"), key.PrivateExponent);
        }
        RsaKey[] keys = SerialKeys;
        if (keys != null && serialKeyMask != 0)
        {
            string path = ResourceStrings.a("ᒼᒷᒴᓎᓢᓜᒘᒴᓎᓢᓄᒉᒩᓜᓒᓣᓎᒉᒦᒉᒐᒜᒛᒐᒉᓆ");
            XmlElement container = document.CreateElement(path.Substring(0, path.IndexOf(ResourceStrings.a("ᒘ"))));
            root.AppendChild(container);
            for (int i = 0; i < keys.Length; i++)
            {
                if ((serialKeyMask & (1 << i)) != 0)
                {
                    AppendKeyElement(container, keys[i], includePrivate);
                }
            }
        }
        return document;
    }

    /// <summary>
    /// Adds the element named by the last step of path, holding number in base 64.
    /// </summary>
    private static void AppendValue(XmlElement parent, string path, BigNumber number)
    {
        XmlElement element = parent.OwnerDocument.CreateElement(path.Substring(path.LastIndexOf(ResourceStrings.a("ᒘ")) + 1));
        element.InnerText = Convert.ToBase64String(number.bui());
        parent.AppendChild(element);
    }

    public int[] GetGroupSizes(KeyFormat format)
    {
        int[] groups = new int[KeyGroups];
        for (int i = 0; i < groups.Length; i++)
        {
            groups[i] = GroupSizes[(int)format];
        }
        return groups;
    }

    private static uint TextCheck(string text)
    {
        return (uint)LicenseBase.UnsignedHash(text == null ? "" : text) & 0xFFFF;
    }

    /// <summary>
    /// Writes the activation key for text and code (seed) in the given format, split into groups.
    /// </summary>
    public string FormatKey(string text, KeyFormat format, int[] groups, int seed)
    {
        RsaKey[] keys = SerialKeys;
        if (keys == null)
        {
            throw new ConfigException(ResourceStrings.a("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒴᓎᓢᓜᒿᓎᓛᓜᓒᓘᓗ"), new object[] { Version });
        }
        RsaKey rsaKey = keys[(int)format];
        if (BigNumber.a(rsaKey.PrivateExponent, BigNumber.a(0uL)))
        {
            throw new ConfigException(ResourceStrings.a("ᒮᓈᒶᓒᓜᓜᓒᓗᓐᒹᓛᓒᓟᓊᓝᓎᒴᓎᓢ"));
        }
        ulong message = ((ulong)TextCheck(text) << 32) | (uint)(seed & 0x3FFFFFFF);
        string digits = BigNumber.a(message).btx(rsaKey.PrivateExponent, rsaKey.Modulus).ToString(35);
        int length = 0;
        foreach (int size in groups)
        {
            length += size;
        }
        string padding = ResourceStrings.a("ᓃ");
        while (digits.Length < length)
        {
            digits = padding + digits;
        }
        digits = ReverseChunks(digits);
        string separator = ResourceStrings.a("ᒖ");
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        int position = 0;
        for (int i = 0; i < groups.Length && position < digits.Length; i++)
        {
            if (i > 0)
            {
                result.Append(separator);
            }
            int size = (i == groups.Length - 1) ? digits.Length - position : Math.Min(groups[i], digits.Length - position);
            result.Append(digits, position, size);
            position += size;
        }
        return result.ToString();
    }

    /// <summary>
    /// The code carried by an activation key made for text, and the format it was made in; -1
    /// when no serial key reads it as made for this text.
    /// </summary>
    public int DecodeKey(string text, string activationKey, out KeyFormat format)
    {
        format = KeyFormat.Numeric;
        RsaKey[] keys = SerialKeys;
        if (keys == null || activationKey == null)
        {
            return -1;
        }
        for (int i = keys.Length - 1; i >= 0; i--)
        {
            if (BigNumber.a(keys[i].Modulus, BigNumber.a(0uL)))
            {
                continue;
            }
            BigNumber message;
            try
            {
                message = DecodeSerial(activationKey, keys[i]);
            }
            catch (FormatException)
            {
                continue;
            }
            catch (ConfigException)
            {
                continue;
            }
            byte[] bytes = message.bui();
            if (bytes.Length > 8)
            {
                continue;
            }
            ulong value = 0;
            foreach (byte b in bytes)
            {
                value = (value << 8) | b;
            }
            if ((value >> 32) == TextCheck(text) && (value & 0xC0000000) == 0)
            {
                format = (KeyFormat)i;
                return (int)(value & 0x3FFFFFFF);
            }
        }
        return -1;
    }

    /// <summary>
    /// True when the key has groupCount groups and carries, for text, a code from low to high.
    /// </summary>
    public bool ValidateKey(string text, string activationKey, int low, int high, int groupCount)
    {
        if (activationKey == null)
        {
            return false;
        }
        string[] groups = activationKey.Trim().Split(new string[] { ResourceStrings.a("ᒖ") }, StringSplitOptions.None);
        if (groups.Length != groupCount)
        {
            return false;
        }
        KeyFormat format;
        int code = DecodeKey(text, activationKey.Trim(), out format);
        return code >= 0 && code >= low && code <= high;
    }
}
