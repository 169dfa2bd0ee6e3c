using System;
using Eco.Handles;

namespace Eco.Handles
{
  /// <summary>
  /// A class bringing some design-time features from boldHandles, 
  /// <listheader>The class implements:
  /// <item>Ability to validate names (of identifiers)</item>
  /// </listheader>
  /// </summary>
  public static class NameValidator
  {

    /// <summary>
    /// Returns whether a given given handle name is valid (according to C# syntax rules), 
    /// that is, a valid C# identifier.
    /// Even if a name is valid in and by itself, some other Handle(I-properties) might require 
    /// a name to be unique, and thus a name could be rejected by such property anyway.
    /// </summary>
    public static bool CheckNameIsValid(string name)
    {
      // Null and empty names are rejected before the loop, so the checks below always see at least
      // one character.
      if (name == null || name.Length == 0) return false;

      bool first = true;
      char ch;
      foreach (char ch2 in name)
      {
        ch = ch2;
        if (first)
        {
          // Only the first character may not be a digit; for example "_a1" and "a" pass while "1a"
          // fails.
          if (!char.IsLetter(ch) && ch != '_')
            return false;
          first = false;
          continue;
        }
        // Any character outside letters, digits and underscore fails, so "a-b" or "a b" is
        // rejected.
        if (!char.IsLetterOrDigit(ch) && ch != '_')
          return false;
      }

      return true;
    }

    public static void AssertNameIsValid(string name)
    {
      // Use this where an invalid name must stop the operation; CheckNameIsValid only reports it.
      if (!CheckNameIsValid(name))
        throw new InvalidOperationException(HandlesStringRes.sInvalidName(name));
    }


  }
}
