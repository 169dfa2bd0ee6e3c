/*
 * Holds the call state for one operation evaluation: argument values, position, result, subscriber
 * block and declared parameter count.
 */
using Eco.Ocl.Support;
using Eco.Subscription;

namespace Eco.Ocl.Impl {
  public class TBoldOclSymbolParameters : IOclOperationParameters {

    private IOclValue[] fValues;
    public IOclValue[] Values { get { IOclValue[] result = fValues; return result; } }

    private int fPos = 0;
    public int Pos { get { return fPos; } set { fPos = value; } }

    private IOclValue fResult = null;
    public IOclValue Result { get { IOclValue result = fResult; return result; } set { fResult = value; } }

    private SubscriberPair fSubscriberBlock = null;
    public SubscriberPair SubscriberBlock { get { SubscriberPair result = fSubscriberBlock; return result; } set { fSubscriberBlock = value; } }

    private int fParamCount = 0;
    public int ParamCount { get { int result = fParamCount; return result; } set { fParamCount = value; } }

    public TBoldOclSymbolParameters() {
      // Always allocates eleven slots, whatever ParamCount is; Values hands out this same array,
      // so callers fill it in place.
      fValues = new IOclValue[11];
    }

  }

}
