namespace Build
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.IO;
  using System.Reflection;
  using System.Resources;
  using BranoMex.Prirara;

  /// <summary>
  /// A second application domain the build loads outside code into (ContextInfo.ResourceDomain):
  /// the references a .resx or .licx names, so that their types can be created while a resource
  /// is converted or a component licence is compiled, and unloaded again with Dispose once the
  /// build is over. The work runs in that domain through a ResourceWorker proxy.
  /// </summary>
  public partial class AppDomainHolder : IDisposable
  {
    private AppDomain domain;
    private ResourceWorker worker;

    public AppDomainHolder()
    {
      AppDomainSetup setup = new AppDomainSetup();
      setup.ApplicationBase = Path.GetDirectoryName(typeof(AppDomainHolder).Assembly.Location);
      domain = AppDomain.CreateDomain("PriraraResources", null, setup);
    }

    public AppDomain Domain
    {
      get { return domain; }
    }

    private ResourceWorker Worker
    {
      get
      {
        if (worker == null)
          worker = (ResourceWorker)domain.CreateInstanceAndUnwrap(typeof(ResourceWorker).Assembly.FullName, typeof(ResourceWorker).FullName);
        return worker;
      }
    }

    /// <summary>Loads a referenced assembly into the domain, where the resource work finds its types.</summary>
    public void LoadAssembly(string fileName)
    {
      Worker.LoadAssembly(fileName);
    }

    /// <summary>The .resources form of a .resx file.</summary>
    public byte[] ConvertResx(string fileName)
    {
      return Worker.ConvertResx(fileName);
    }

    /// <summary>
    /// The .licenses resource for the components a .licx lists, for the output file outputPath; a
    /// line that fails gives a LicenseGenerationException with that line.
    /// </summary>
    public byte[] CompileLicenses(string fileName, string projectFileName, string outputPath)
    {
      return Worker.CompileLicenses(fileName, projectFileName, outputPath);
    }

    public void Dispose()
    {
      if (domain != null)
      {
        AppDomain.Unload(domain);
        domain = null;
        worker = null;
      }
    }
  }

  /// <summary>The part of AppDomainHolder that runs inside its domain.</summary>
  public sealed class ResourceWorker : MarshalByRefObject
  {
    private readonly List<Assembly> assemblies = new List<Assembly>();

    public ResourceWorker()
    {
      AppDomain.CurrentDomain.AssemblyResolve += ResolveLoaded;
    }

    private Assembly ResolveLoaded(object sender, ResolveEventArgs args)
    {
      string name = new AssemblyName(args.Name).Name;
      foreach (Assembly assembly in assemblies)
        if (string.Equals(assembly.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
          return assembly;
      return null;
    }

    public void LoadAssembly(string fileName)
    {
      assemblies.Add(Assembly.LoadFrom(fileName));
    }

    public byte[] ConvertResx(string fileName)
    {
      MemoryStream stream = new MemoryStream();
      using (ResXResourceReader reader = new ResXResourceReader(fileName))
      {
        reader.BasePath = Path.GetDirectoryName(Path.GetFullPath(fileName));
        ResourceWriter writer = new ResourceWriter(stream);
        foreach (DictionaryEntry entry in reader)
          writer.AddResource((string)entry.Key, entry.Value);
        writer.Generate();
        byte[] data = stream.ToArray();
        writer.Close();
        return data;
      }
    }

    public byte[] CompileLicenses(string fileName, string projectFileName, string outputPath)
    {
      DesigntimeLicenseContext context = new DesigntimeLicenseContext();
      string[] lines = File.ReadAllLines(fileName);
      for (int i = 0; i < lines.Length; i++)
      {
        string line = lines[i].Trim();
        if (line.Length == 0 || line.StartsWith("#"))
          continue;
        try
        {
          Type type = FindType(line);
          if (type == null)
            throw new TypeLoadException(line);
          LicenseManager.CreateWithContext(type, context);
        }
        catch (Exception e)
        {
          throw new LicenseGenerationException(e, i + 1);
        }
      }
      MemoryStream stream = new MemoryStream();
      DesigntimeLicenseContextSerializer.Serialize(stream, Path.GetFileName(outputPath).ToUpperInvariant(), context);
      return stream.ToArray();
    }

    // "Namespace.Type, Assembly, Version=..." or a bare type name looked up in the loaded assemblies.
    private Type FindType(string name)
    {
      Type type = Type.GetType(name, false, true);
      if (type != null)
        return type;
      string typeName = name.Split(',')[0].Trim();
      foreach (Assembly assembly in assemblies)
      {
        type = assembly.GetType(typeName, false, true);
        if (type != null)
          return type;
      }
      return null;
    }
  }
}
