/*
 * Holds a table of labels for the ways an operation's result type can be deduced. It also maps a
 * call's actual argument position to the formal parameter that argument fills when an operation
 * repeats its trailing parameters.
 */
using System;
using Eco.Ocl;
using Eco.Ocl.Impl;
using Eco.Ocl.Support;
using Eco.Exceptions;
using Eco.UmlRt;
using Eco.ObjectRepresentation;

namespace BoldOclSemantics.Units
{
public class BoldOclSemantics
{
  /// <summary>
  /// Indexed by deduce-method number, as the inline numbers show; entry 0 means no deduction is
  /// done.
  /// </summary>
  public static string[] BoldOclDeduceMethodName = { "No DeduceMethod",
                        /* 1 */ "Same type as loop variable",
                        /* 2 */ "Same type as arg1",
                        /* 3 */ "Same type as list element of arg1",
                        /* 4 */ "Same type as arg2",
                        /* 5 */ "Same type as arg3",
                        /* 6 */ "Least common super type of arg1 and arg2",
                        /* 7 */ "Least common super type of arg2 and arg3",
                        /* 8 */ "Same type as list element of arg2",
                        /* 9 */ "Type is ObjectList",
                        /* 10 */ "Type is Metatype",
                        /* 11 */ "Type is arg2 (typecast)",
                        /* 12 */ "Arg1 as a Bag",
                        /* 13 */ "Arg1 as a Set",
                        /* 14 */ "Arg1 as a Sequence",
                        /* 15 */ "Arg1 as a OrderedSet",
                        /* 16 */ "A list with the type of Arg2",
                        /* 17 */ "The two parameters must belong to the same domain (type, object, value)",
                        /* 18 */ "Type is Object",
                        /* 19 */ "Custom calculation by the symbol"
  };

  /// <summary>
  /// Steps an index past the formal list back by RepeatParameters until it falls inside the list.
  /// With 3 formals and RepeatParameters 2, actual index 5 becomes 3 and then 1. An index already
  /// below the formal count comes back unchanged.
  /// </summary>
  public static int GetFormArgIndex(int ActArgIndex, IOclOperation op)
  {
    var Res = ActArgIndex;
    while (Res >= op.FormalParameters.Length)
      Res -= op.RepeatParameters;
    return Res;
  }
}
}
