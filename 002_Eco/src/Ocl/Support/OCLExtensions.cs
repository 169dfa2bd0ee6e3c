using System;
using System.Collections.Generic;
using System.Collections;
using Eco.Handles;
using Eco.UmlRt.Impl;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.UmlRt;
using System.Text;
namespace Eco.Ocl.Support
{
  /// <summary>
  /// Simple standard operation that handles the sum, minValue, maxValue and average operations. 
  /// </summary>
  public class OclPsStandardOperations
  {
    #region number functions
    /// <summary>
    /// Plus for ints. 
    /// </summary>
    public static int op_Addition(int a, int b)
    {
      return a + b;
    }

    /// <summary>
    /// Plus for longs.    
    /// </summary>
    public static long op_Addition(long a, long b)
    {
      return a + b;
    }

    /// <summary>
    /// Plus for doubles.   
    /// </summary>
    public static double op_Addition(double a, double b)
    {
      return a + b;
    }


    /// <summary>
    /// Minus for ints. 
    /// </summary>
    public static int op_Subtraction(int a, int b)
    {
      return a - b;
    }

    /// <summary>
    /// Minus for longs.    
    /// </summary>
    public static long op_Subtraction(long a, long b)
    {
      return a - b;
    }

    /// <summary>
    /// Minus for doubles.    
    /// </summary>
    public static double op_Subtraction(double a, double b)
    {
      return a - b;
    }


    /// <summary>
    /// Multiply for ints.    
    /// </summary>
    public static int op_Multiply(int a, int b)
    {
      return a * b;
    }

    /// <summary>
    /// Multiply for longs.    
    /// </summary>
    public static long op_Multiply(long a, long b)
    {
      return a * b;
    }

    /// <summary>
    /// Multiply for doubles.    
    /// </summary>
    public static double op_Multiply(double a, double b)
    {
      return a * b;
    }


    /// <summary>
    /// Division for ints.    
    /// </summary>
    public static double op_Division(int a, int b)
    {
      // Integer division returns a double, e.g. 7 / 2 yields 3.5, not 3.
      return ((double)a) / ((double)b);
    }

    /// <summary>
    /// Division for longs.    
    /// </summary>
    public static double op_Division(long a, long b)
    {
      return ((double)a) / ((double)b);
    }

    /// <summary>
    /// Division for doubles.    
    /// </summary>
    public static double op_Division(double a, double b)
    {
      return a / b;
    }


    /// <summary>
    /// Unary negation for int. 
    /// </summary>
    public static int op_UnaryNegation(int b)
    {
      return -b;
    }

    /// <summary>
    /// Unary negation for long. 
    /// </summary>
    public static long op_UnaryNegation(long b)
    {
      return -b;
    }

    /// <summary>
    /// Unary negation for double. 
    /// </summary>
    public static double op_UnaryNegation(double b)
    {
      return -b;
    }

    #endregion

    #region Standard ocloperations
    /// <summary>
    /// Gets the minValue of a list of ints. 
    /// </summary>
    public static int minValue(IList<int> list)
    {
      // An empty list yields 0; otherwise the scan starts from the first element so the result is
      // a value actually in the list.
      int retVal = list.Count > 0 ? list[0] : 0;
      foreach (int element in list)
        retVal = Math.Min(element, retVal);
      return retVal;
    }

    /// <summary>
    /// Gets the minValue of a list of longs. 
    /// </summary>
    public static long minValue(IList<long> list)
    {
      long retVal = list.Count > 0 ? list[0] : 0;
      foreach (long element in list)
        retVal = Math.Min(element, retVal);
      return retVal;
    }

    /// <summary>
    /// Gets the minValue of a list of doubles. 
    /// </summary>
    public static double minValue(IList<double> list)
    {
      double retVal = list.Count > 0 ? list[0] : 0;
      foreach (double element in list)
        retVal = Math.Min(element, retVal);
      return retVal;
    }

    /// <summary>
    /// Gets the minValue of a list of decimals. 
    /// </summary>
    public static decimal minValue(IList<decimal> list)
    {
      decimal retVal = list.Count > 0 ? list[0] : 0;
      foreach (decimal element in list)
        retVal = Math.Min(element, retVal);
      return retVal;
    }



    /// <summary>
    /// Gets the maxValue of a list of ints. 
    /// </summary>
    public static int maxValue(IList<int> list)
    {
      int retVal = list.Count > 0 ? list[0] : 0;
      foreach (int element in list)
        retVal = Math.Max(element, retVal);
      return retVal;
    }

    /// <summary>
    /// Gets the maxValue of a list of longs. 
    /// </summary>
    public static long maxValue(IList<long> list)
    {
      long retVal = list.Count > 0 ? list[0] : 0;
      foreach (long element in list)
        retVal = Math.Max(element, retVal);
      return retVal;
    }

    /// <summary>
    /// Gets the maxValue of a list of doubles. 
    /// </summary>
    public static double maxValue(IList<double> list)
    {
      // An empty list yields 0, not negative infinity.
      double retVal = list.Count > 0 ? list[0] : 0d;
      foreach (double element in list)
        retVal = Math.Max(element, retVal);
      return retVal;
    }

    /// <summary>
    /// Gets the maxValue of a list of decimals. 
    /// </summary>
    public static decimal maxValue(IList<decimal> list)
    {
      decimal retVal = list.Count > 0 ? list[0] : 0;
      foreach (decimal element in list)
        retVal = Math.Max(element, retVal);
      return retVal;
    }


    /// <summary>
    /// Gets the average of a list of decimals. The result is 0 if the list is empty.
    /// </summary>
    public static decimal average(IList<decimal> list)
    {
      int count = list.Count;
      if (count == 0)
        return 0;
      decimal sum = 0;
      foreach (decimal element in list)
        sum += element;
      return sum / (decimal)count;
    }

    /// <summary>
    /// Gets the average of a list of doubles. The result is 0 if the list is empty.
    /// </summary>
    public static double average(IList<double> list)
    {
      int count = list.Count;
      if (count == 0)
        return 0;
      double sum = 0;
      foreach (double element in list)
        sum += element;
      // 1, 2 and 4 average to 7 / 3 = 2.333….
      return sum / count;
    }

    /// <summary>
    /// Gets the average of a list of ints. The result is 0 if the list is empty.
    /// </summary>
    public static double average(IList<int> list)
    {
      int count = list.Count;
      if (count == 0)
        return 0;
      // Ints are summed into a double, so a total beyond int range does not wrap here.
      double sum = 0;
      foreach (int element in list)
        sum += element;
      return sum / count;
    }

    /// <summary>
    /// Gets the average of a list of longs. The result is 0 if the list is empty.
    /// </summary>
    public static double average(IList<long> list)
    {
      int count = list.Count;
      if (count == 0)
        return 0;
      // The sum is kept as a long before conversion, so a total beyond long range wraps before
      // dividing.
      long sum = 0;
      foreach (long element in list)
        sum += element;
      return (double)sum / (double)count;
    }


    /// <summary>
    /// Gets the sum of a list of ints. The result is 0 if the list is empty.
    /// </summary>
    public static int sum(IList<int> list)
    {
      // Summed in int arithmetic, so totals beyond int range wrap under the default unchecked
      // context.
      int retVal = 0;
      foreach (int element in list)
        retVal += element;
      return retVal;
    }

    /// <summary>
    /// Gets the sum of a list of doubles. The result is 0 if the list is empty.
    /// </summary>
    public static double sum(IList<double> list)
    {
      double retVal = 0;
      foreach (double element in list)
        retVal += element;
      return retVal;
    }

    /// <summary>
    /// Gets the sum of a list of longs. The result is 0 if the list is empty.
    /// </summary>
    public static long sum(IList<long> list)
    {
      long retVal = 0;
      foreach (long element in list)
        retVal += element;
      return retVal;
    }

    /// <summary>
    /// Gets the sum of a list of decimals. The result is 0 if the list is empty.
    /// </summary>
    public static decimal sum(IList<decimal> list)
    {
      decimal retVal = 0;
      foreach (decimal element in list)
	  	  retVal += element;
      return retVal;
    }

    #endregion
  }

  /// <summary>
  /// Different kind of standard ocl operations.
  /// </summary>
  public class OclStandardOperations
  {
    /// <summary>
    /// Concatenates two strings to make a new. 
    /// </summary>
    public static string op_Addition(string a, string b)
    {
      return a + b;
    }



    /// <summary>
    /// Computes the sum of a list of time spans. 
    /// </summary>
    public static TimeSpan sumTime(IList<TimeSpan> list)
    {
      TimeSpan retVal = TimeSpan.Zero;
      foreach (TimeSpan element in list)
        retVal += element;
      return retVal;
    }

    /// <summary>
    /// Returns true if dt is within the interval given by start and stop, inclusive.
    /// </summary>
    [EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpInDateRange")]
    public static bool inDateRange(DateTime dt, DateTime start, DateTime stop)
    {
      // Both ends are inclusive: a value equal to start or stop is in range. If start is after
      // stop, no value is in range.
      return ((dt >= start) && (dt <= stop));
    }

    /// <summary>
    /// Returns true if ts is within the interval given by start and stop, inclusive.
    /// </summary>
    [EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpInTimeRange")]
    public static bool inTimeRange(TimeSpan ts, TimeSpan start, TimeSpan stop)
    {
      return ((ts >= start) && (ts <= stop));
    }

    /// <summary>
    /// Transforms the list to a string where elements are separated with ', '.
    /// Elements containing quotes, commas, line breaks or surrounding spaces are quoted.
    /// </summary>
    public static string asCommaList(IList<string> list)
    {
      StringBuilder sb = new StringBuilder();
      bool first = true;
      foreach (string sIn in list)
      {
        if (!first)
          sb.Append(", ");
        string s = sIn;
        first = false;
        bool quote = false;
        // Embedded quotes are doubled and the element quoted, e.g. say "hi" becomes "say ""hi""".
        if (s.Contains("\""))
        {
          s = s.Replace("\"", "\"\"");
          quote = true;
        }
        else if (s.Contains(",") || s.Contains(Environment.NewLine) || s.StartsWith(" ") || s.EndsWith(" "))
          quote = true;
        if (quote)
          sb.Append("\"");
        sb.Append(s);
        if (quote)
          sb.Append("\"");
      }
	    return sb.ToString(); 
    }

    /// <summary>
    /// Transforms the list to a string where elements are separated with specified separator.
    /// </summary>
    public static string asSeparatedList(IList<string> list, string separator)
    {
      StringBuilder sb = new StringBuilder();
      bool first = true;
      foreach (string s in list)
      {
        if (!first)
          sb.Append(separator);
        first = false;
        sb.Append(s);
      }
	    return sb.ToString(); 
    }
  }

}
