/*
 * Fans debug output out to ILogSink listeners. Every write method carries Conditional("DEBUGLOG"),
 * so calls vanish from callers compiled without that symbol, and where they remain they do nothing
 * until Enabled is set to true. The static constructor can install one listener named by the
 * PRIRARA_DEBUG_LIBRARY environment variable. Each listener is called inside its own try/catch, so
 * a failing sink neither stops the others nor reaches the caller.
 */
using System;
using Core;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace Compiler;

/// <summary>
/// Writes debugging output to optional listeners
/// </summary>
[System.Reflection.Obfuscation(Exclude = true)]
public static class InternalLog
{
    static LinkedList<ILogSink> listeners;
    /// <summary>
    /// False by default, so even a listener installed from the environment receives nothing until
    /// Enabled is set.
    /// </summary>
    static bool enabled;

    static InternalLog()
    {
        listeners = new LinkedList<ILogSink>();
        try
        {
            // The value is "TypeName, AssemblyName", split at the first comma. For example,
            // "My.Sink, MyLib, Culture=neutral" gives the type "My.Sink" and the assembly "MyLib,
            // Culture=neutral". The type is looked up ignoring case. Any failure, including a type
            // that is not found or is not an ILogSink, is swallowed and leaves no listener.
            string config = System.Environment.GetEnvironmentVariable("PRIRARA_DEBUG_LIBRARY");
            if (!string.IsNullOrEmpty(config) && (config.IndexOf(',') >= 0))
            {
                string assemblyName = config.Substring(config.IndexOf(',') + 1).Trim();
                string typeName = config.Substring(0, config.IndexOf(',')).Trim();
                Assembly assembly = System.Reflection.Assembly.Load(assemblyName);
                Type t = assembly.GetType(typeName, false, true);
                AddListener((ILogSink)Activator.CreateInstance(t));
            }
        }
        catch
        {
        }
    }

    #region Extra Methods

    /// <summary>
    /// Gets or sets whether log calls are passed on to the listeners.
    /// </summary>
    static public bool Enabled
    {
        get
        {
            return enabled;
        }
        set
        {
            enabled = value;
        }
    }
    #endregion

    #region Logger methodes
    /// <summary>
    /// Adds a new Debug target.
    /// </summary>
    /// <param name="listener"></param>
    static public void AddListener(ILogSink listener)
    {
        // Listeners are called in the order they were added. Adding one twice makes it receive
        // every message twice, and RemoveListener removes only the first occurrence.
        listeners.AddLast(listener);
    }
    /// <summary>
    /// Removes a Debug target.
    /// </summary>
    /// <param name="listener"></param>
    static public void RemoveListener(ILogSink listener)
    {
        listeners.Remove(listener);
    }

    /// <summary>
    /// When DEBUGLOG is not defined where the call is compiled, both the call and the evaluation of
    /// its arguments are omitted.
    /// </summary>
    [Conditional("DEBUGLOG")]
    static public void Write(string format, params object[] args)
    {
        if (enabled == false)
        {
            return;
        }

        foreach (ILogSink w in listeners)
        {
            try
            {
                w.Write(format, args);
            }
            catch { }
        }
    }

    [Conditional("DEBUGLOG")]
    static public void WriteFormatted(string message, params object[] objects)
    {
        if (enabled == false)
        {
            return;
        }

        foreach (ILogSink w in listeners)
        {
            try
            {
                // Goes to the sink's WriteVerbose.
                w.WriteVerbose(message, objects);
            }
            catch { }
        }
    }

    [Conditional("DEBUGLOG")]
    static public void WriteException(string message, System.Exception exception)
    {
        if (enabled == false)
        {
            return;
        }
        foreach (ILogSink w in listeners)
        {
            try
            {
                w.LogException(message, exception);
            }
            catch { }
        }
    }

    [Conditional("DEBUGLOG")]
    static public void WriteException(System.Exception exception)
    {
        // Forwards with a null message.
        InternalLog.WriteException(null, exception);
    }

    [Conditional("DEBUGLOG")]
    static public void Log(string section, string what)
    {
        if (enabled == false)
        {
            return;
        }
        foreach (ILogSink w in listeners)
        {
            try
            {
                // Goes to the sink's LogWarning.
                w.LogWarning(section, what);
            }
            catch { }
        }
    }

    [Conditional("DEBUGLOG")]
    static public void Log(string section, StackTrace st)
    {
        return;
    }

    [Conditional("DEBUGLOG")]
    static public void Log(string section)
    {
        return;
    }

    [Conditional("DEBUGLOG")]
    static public void Log()
    {
        return;
    }

    [Conditional("DEBUGLOG")]
    static public void Dump(string message)
    {
        if (enabled == false)
        {
            return;
        }
        foreach (ILogSink w in listeners)
        {
            try
            {
                // Goes to the sink's LogDebug.
                w.LogDebug(message);
            }
            catch { }
        }
    }

    [Conditional("DEBUGLOG")]
    static public void Dump(string message, params object[] o)
    {
        return;
    }

    [Conditional("DEBUGLOG")]
    static public void WriteBytes(string name, byte[] data)
    {
        if (enabled == false)
        {
            return;
        }
        foreach (ILogSink w in listeners)
        {
            try
            {
                // Goes to the sink's LogBytes.
                w.LogBytes(name, data);
            }
            catch { }
        }
    }

    [Conditional("DEBUGLOG")]
    static public void WriteBytes(string name, System.IO.Stream stream)
    {
        Int64 p = stream.Position;
        stream.Position = 0;
        byte[] data = new byte[stream.Length];
        stream.Read(data, 0, data.Length);
        stream.Position = p;
    }

    [Conditional("DEBUGLOG")]
    static public void WriteLines(string step, System.Collections.Generic.IEnumerable<string> lines)
    {
        StringBuilder resultText = new StringBuilder();
        foreach (string line in lines)
        {
            resultText.AppendLine(line);
        }
    }

    [Conditional("DEBUGLOG")]
    static public void WriteLines(string name, string lines)
    {
        if (enabled == false)
        {
            return;
        }

        foreach (ILogSink w in listeners)
        {
            try
            {
                // Goes to the sink's LogInfo, with the name and the whole text.
                w.LogInfo(name, lines);
            }
            catch { }
        }
    }
    #endregion

}
