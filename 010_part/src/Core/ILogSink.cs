namespace Core;

using System;

[System.Reflection.Obfuscation(Exclude = true)]
public interface ILogSink {
  /// <summary>
  /// The format string and args follow string.Format rules, so a brace in the format with no
  /// matching argument throws FormatException.
  /// </summary>
  void Write(string format, object[] args);
  void WriteVerbose(string format, object[] args);
  void LogException(string message, Exception exception);
  void LogWarning(string category, string message);
  void LogInfo(string category, string message);
  void LogDebug(string message);
  /// <summary>
  /// The byte array is passed as is; callers decide how much of it is logged.
  /// </summary>
  void LogBytes(string message, byte[] data);
}
