/*
 * Wraps one unit builder reference, which can be replaced after construction.
 */
namespace ParseTree
{
  public class UpdaterHolder
  {
    private IUnitBuilder mUpdater;

    public UpdaterHolder(IUnitBuilder aUpdater)
    {
      mUpdater = aUpdater;
    }

    public IUnitBuilder Updater
    {
      get { return mUpdater; }
      set { mUpdater = value; }
    }
  }
}
