/*
 * Holds a minimum and a maximum double for a class, both -1.0 unless a constructor sets them.
 */
using System;

[AttributeUsage( AttributeTargets.Class, AllowMultiple = false, Inherited = true )]
internal sealed class ValueRangeAttribute : Attribute {
    double minValue, maxValue;

    public ValueRangeAttribute() {
        minValue = -1.0;
        maxValue = -1.0;
    }

    public ValueRangeAttribute( double days ) {
        minValue = -1.0;
        maxValue = -1.0;
        // The single-value form sets both bounds equal, so 30 gives MinValue 30 and MaxValue 30.
        minValue = days;
        maxValue = days;
    }

    public ValueRangeAttribute( double minDays, double maxDays ) {
        minValue = -1.0;
        maxValue = -1.0;
        // Both values are stored as given, without ordering or range checks.
        minValue = minDays;
        maxValue = maxDays;
    }

    public double MinValue {
        get {
            return minValue;
        }
    }

    public double MaxValue {
        get {
            return maxValue;
        }
    }
}
