/*
 * Declares a sink that receives TokenItem values one at a time.
 */
namespace BranoMex.Prirara.TokenWrapper;

public interface ITokenSink {
  void Add(TokenItem token);
}
