/*
 * Internal enumeration of four parse states, valued 0 through 3.
 */
namespace Internal {
  internal enum ParseState {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
  }
}
