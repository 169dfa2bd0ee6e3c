/*
 * Base for operations that only persistence queries support; evaluating any of them in memory
 * always throws InvalidOperationException.
 */
namespace Eco.FrameworkImpl.Ocl
{
  using System;
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  public abstract class OclPsOperationBase : OclOperationBase
  {
    public override void Evaluate(IOclOperationParameters __Params)
    {
      throw new InvalidOperationException("This operation is only available for OclPs and shold not be executed in memory");
    }
  }
}
