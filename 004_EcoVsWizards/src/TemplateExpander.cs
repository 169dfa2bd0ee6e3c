using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Eco.Handles.Design;

namespace Eco.VsWizards
{
  /// <summary>
  /// Expands the wizards' template files. A template is plain text with two kinds of marks:
  /// <list type="bullet">
  /// <item><c>$Name$</c> is replaced by the variable Name, else by the replacement "$Name$" of
  /// the template engine (such as $safeprojectname$); a mark with neither stays as it is.</item>
  /// <item><c>[%if Name%]</c>, <c>[%if Name == Value%]</c>, <c>[%if Name != Value%]</c>, then
  /// <c>[%else%]</c> and <c>[%endif%]</c>, keep or drop the text between them; they nest. A bare
  /// Name holds when its value is neither empty nor "false"; values compare without regard to case.
  /// A mark alone on its line takes the whole line with it. (Item templates pass through Visual
  /// Studio's own expansion first, which has a $if$ of its own; these marks are left to this one.)</item>
  /// </list>
  /// Templates are looked up in the template folder (the .vstemplate's), then in
  /// EcoInstallDir\Templates\VS. Expanded files go to a temporary folder of this expander, under
  /// the relative path they are given, and the folder is deleted on Dispose.
  /// </summary>
  public class TemplateExpander : IDisposable
  {
    static readonly Regex Directive = new Regex(
      @"^[ \t]*\[%(?:if[ \t]+(?<cond>[^%\r\n]*)|(?<kw>else|endif))%\][ \t]*(?:\r?\n|$)" +
      @"|\[%(?:if[ \t]+(?<cond>[^%\r\n]*)|(?<kw>else|endif))%\]",
      RegexOptions.Multiline);
    static readonly Regex Mark = new Regex(@"\$(?<name>[A-Za-z_][A-Za-z0-9_.]*)\$");
    static readonly Regex Condition = new Regex(@"^\s*(?<name>[A-Za-z_][A-Za-z0-9_.]*)\s*(?:(?<op>==|!=)\s*(?<value>.*?))?\s*$");

    readonly string templateDir;
    string tempDir;

    public TemplateExpander(string templateDir)
    {
      this.templateDir = templateDir;
    }

    /// <summary>The folder the expanded files go to; made on first use.</summary>
    public string TempDir
    {
      get
      {
        if (tempDir == null)
        {
          tempDir = Path.Combine(Path.GetTempPath(), "EcoWizard" + Guid.NewGuid().ToString("N"));
          Directory.CreateDirectory(tempDir);
        }
        return tempDir;
      }
    }

    /// <summary>The full path of a template, or FileNotFoundException when no folder holds it.</summary>
    public string FindTemplate(string templateName)
    {
      string name = ToLocalPath(templateName);
      if (!string.IsNullOrEmpty(templateDir) && File.Exists(Path.Combine(templateDir, name)))
        return Path.Combine(templateDir, name);
      string installed = Path.Combine(Path.Combine(Path.Combine(EcoRegistry.EcoInstallDir, "Templates"), "VS"), name);
      if (File.Exists(installed))
        return installed;
      throw new FileNotFoundException("Template not found: " + templateName, templateName);
    }

    /// <summary>Expands a template file to fileName under TempDir and returns that path.</summary>
    public string ExpandToTempFile(string templateName, string fileName, Dictionary<string, string> replacements, Dictionary<string, string> variables)
    {
      string content = File.ReadAllText(FindTemplate(templateName));
      return WriteTempFile(fileName, ExpandContents(content, replacements, variables, templateName));
    }

    /// <summary>
    /// The template is a zip archive; its entry named like fileName, else its first entry, is
    /// expanded to fileName under TempDir.
    /// </summary>
    public string ExpandZipToTempFile(string templateName, string fileName, Dictionary<string, string> replacements, Dictionary<string, string> variables)
    {
      string content;
      using (ZipArchive archive = ZipFile.OpenRead(FindTemplate(templateName)))
      {
        ZipArchiveEntry entry = archive.GetEntry(Path.GetFileName(ToLocalPath(fileName)));
        if (entry == null && archive.Entries.Count > 0)
          entry = archive.Entries[0];
        if (entry == null)
          throw new InvalidDataException("Empty template archive: " + templateName);
        using (StreamReader reader = new StreamReader(entry.Open()))
          content = reader.ReadToEnd();
      }
      return WriteTempFile(fileName, ExpandContents(content, replacements, variables, templateName));
    }

    /// <summary>Expands the text of a template; name only serves the error messages.</summary>
    public string ExpandContents(string content, Dictionary<string, string> replacements, Dictionary<string, string> variables, string name)
    {
      StringBuilder result = new StringBuilder(content.Length);
      // One entry per open [%if%]: whether its current branch is kept, and whether [%else%] was seen.
      Stack<bool[]> open = new Stack<bool[]>();
      bool keeping = true;
      int pos = 0;
      foreach (Match m in Directive.Matches(content))
      {
        if (keeping)
          result.Append(content, pos, m.Index - pos);
        pos = m.Index + m.Length;
        string kw = m.Groups["kw"].Value;
        if (kw == "")
        {
          bool holds = Evaluate(m.Groups["cond"].Value, replacements, variables, name);
          open.Push(new bool[] { keeping, holds, false });
          keeping = keeping && holds;
        }
        else if (open.Count == 0)
          throw new FormatException(string.Format("{0}: [%{1}%] without [%if%]", name, kw));
        else if (kw == "else")
        {
          bool[] top = open.Peek();
          if (top[2])
            throw new FormatException(name + ": second [%else%] for one [%if%]");
          top[2] = true;
          keeping = top[0] && !top[1];
        }
        else
          keeping = open.Pop()[0];
      }
      if (open.Count > 0)
        throw new FormatException(name + ": [%if%] without [%endif%]");
      result.Append(content, pos, content.Length - pos);

      return Mark.Replace(result.ToString(), delegate(Match m)
      {
        string value = Lookup(m.Groups["name"].Value, replacements, variables);
        return value ?? m.Value;
      });
    }

    static string Lookup(string name, Dictionary<string, string> replacements, Dictionary<string, string> variables)
    {
      string value;
      if (variables != null && variables.TryGetValue(name, out value))
        return value;
      if (replacements != null && (replacements.TryGetValue("$" + name + "$", out value) || replacements.TryGetValue(name, out value)))
        return value;
      return null;
    }

    static bool Evaluate(string condition, Dictionary<string, string> replacements, Dictionary<string, string> variables, string name)
    {
      Match m = Condition.Match(condition);
      if (!m.Success)
        throw new FormatException(string.Format("{0}: cannot read the condition \"{1}\"", name, condition));
      string value = Lookup(m.Groups["name"].Value, replacements, variables) ?? "";
      string op = m.Groups["op"].Value;
      if (op == "")
        return value.Length > 0 && !string.Equals(value, "false", StringComparison.OrdinalIgnoreCase);
      bool equal = string.Equals(value.Trim(), m.Groups["value"].Value.Trim(), StringComparison.OrdinalIgnoreCase);
      return op == "==" ? equal : !equal;
    }

    string WriteTempFile(string fileName, string content)
    {
      string target = Path.Combine(TempDir, ToLocalPath(fileName));
      Directory.CreateDirectory(Path.GetDirectoryName(target));
      File.WriteAllText(target, content, Encoding.UTF8);
      return target;
    }

    /// <summary>Template names use backslashes and may start with one ("\Properties\x").</summary>
    static string ToLocalPath(string name)
    {
      return name.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar)
        .TrimStart(Path.DirectorySeparatorChar);
    }

    public void Dispose()
    {
      if (tempDir != null && Directory.Exists(tempDir))
        Directory.Delete(tempDir, true);
      tempDir = null;
    }
  }
}
