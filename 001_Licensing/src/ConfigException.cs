using System;
using System.Runtime.Serialization;

/// <summary>
/// A licence file, key file or licence setting that cannot be used. The message is a key of the
/// library's texts, formatted with the arguments.
/// </summary>
[Serializable]
internal class ConfigException : Exception
{
    public ConfigException(string key)
        : base(Localizer.GetDefault().FormatString(key, new object[0]))
    {
    }

    public ConfigException(string key, object[] args)
        : base(Localizer.GetDefault().FormatString(key, args))
    {
    }

    public ConfigException(string key, Exception innerException, object[] args)
        : base(Localizer.GetDefault().FormatString(key, args), innerException)
    {
    }

    protected ConfigException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
