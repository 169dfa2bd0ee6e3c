/*
 * Adapts the base provider for the designer. Instead of one shared generator, each CreateCompiler,
 * CreateGenerator or CreateParser call builds a new design-time object over the primary and the
 * optional secondary code document. Unit builders for the main and designer sources are made on
 * first use from their build sources. They are cached until the service provider is set again or
 * the object is disposed.
 */
using System;
using System.CodeDom.Compiler;
using ParseTree;
using BranoMex.Prirara.CodeDom;

namespace DesignTime
{
  public class DesignTimeCodeProvider : PriraraCodeProvider, IDisposable
  {
    /// <summary>
    /// Cached builders, where null means not built yet; setting the service provider clears both
    /// together.
    /// </summary>
    private IUnitBuilder mDesignerUpdater;
    private IUnitBuilder mUpdater;
    private IServiceProvider mServiceProvider;
    private CodeDocument mParserHost;
    private CodeDocument mSecondaryHost;
    private bool mUseDesignerMode;
    private IBuildSource mOptions;
    private IBuildSource mDesignerOptions;

    /// <summary>
    /// Stays null while no designer build source is set, as after the two-argument constructor.
    /// </summary>
    protected virtual IUnitBuilder GetDesignerUpdater()
    {
      if (mDesignerUpdater == null && mDesignerOptions != null)
        mDesignerUpdater = mDesignerOptions.GetBuilder();

      return mDesignerUpdater;
    }

    /// <summary>
    /// Builds from mOptions on first use and keeps the result, so assigning Options later doesn't
    /// replace a builder that is already cached.
    /// </summary>
    protected virtual IUnitBuilder GetUpdater()
    {
      if (mUpdater == null)
        mUpdater = mOptions.GetBuilder();

      return mUpdater;
    }

    protected override void Dispose(bool aDisposing)
    {
      if (aDisposing)
      {
        mUpdater = null;
        mDesignerUpdater = null;
        mServiceProvider = null;
      }
    }

    /// <summary>
    /// Clearing both caches makes the next Updater or DesignerUpdater read build them again.
    /// </summary>
    protected virtual void SetServiceProvider(IServiceProvider aServiceProvider)
    {
      mServiceProvider = aServiceProvider;
      mUpdater = null;
      mDesignerUpdater = null;
    }

    /// <summary>
    /// The base gets null as its generator; the overrides below create their own objects instead of
    /// using it.
    /// </summary>
    public DesignTimeCodeProvider(CodeDocument aParserHost, IBuildSource aOptions) : base(null)
    {
      mParserHost = aParserHost;
      mOptions = aOptions;
    }

    public DesignTimeCodeProvider(CodeDocument aParserHost, CodeDocument aSecondaryHost, IBuildSource aOptions, IBuildSource aDesignerOptions)
      : base(null)
    {
      mParserHost = aParserHost;
      mSecondaryHost = aSecondaryHost;
      mOptions = aOptions;
      mDesignerOptions = aDesignerOptions;
    }

    /// <summary>
    /// Each call gets a new generator holding this provider and both documents, unlike the base,
    /// which returns its single generator.
    /// </summary>
    public override ICodeCompiler CreateCompiler()
    {
      return new DesignTimeCodeGenerator(this, mParserHost, mSecondaryHost);
    }

    public override ICodeGenerator CreateGenerator()
    {
      return new DesignTimeCodeGenerator(this, mParserHost, mSecondaryHost);
    }

    public override ICodeParser CreateParser()
    {
      return new DesignTimeCodeParser(this, mParserHost, mSecondaryHost);
    }

    public virtual object GetDocDataObject()
    {
      return null;
    }

    protected CodeDocument ParserHost
    {
      get { return mParserHost; }
    }

    protected CodeDocument SecondaryHost
    {
      get { return mSecondaryHost; }
    }

    public IServiceProvider ServiceProvider
    {
      get { return mServiceProvider; }
      set { SetServiceProvider(value); }
    }

    public bool UseDesignerMode
    {
      get { return mUseDesignerMode; }
      set { mUseDesignerMode = value; }
    }

    public IBuildSource Options
    {
      get { return mOptions; }
      set { mOptions = value; }
    }

    public IBuildSource DesignerOptions
    {
      get { return mDesignerOptions; }
      set { mDesignerOptions = value; }
    }

    public IUnitBuilder Updater
    {
      get { return GetUpdater(); }
    }

    public IUnitBuilder DesignerUpdater
    {
      get { return GetDesignerUpdater(); }
    }

    /// <summary>The builder of the designer's second file (DesignerUpdater), as the design-time generator writes to it.</summary>
    public IUnitBuilder AlternateSourceUpdater
    {
      get { return GetDesignerUpdater(); }
    }
  }
}
