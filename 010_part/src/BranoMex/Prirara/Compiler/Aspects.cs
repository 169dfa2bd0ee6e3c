/*
 * Holds process-wide static guard switches: a feature flag that reads and writes
 * FeatureFlags.Enabled, an override toggle, and a lock that PostValidate sets so later
 * ThrowIfLocked calls fail.
 */
namespace BranoMex.Prirara.Compiler {
  using System;

  public class ExecutionGuard {
    private static bool _hideExpression;
    internal static bool locked;

    public static bool FeatureEnabled {
      get => FeatureFlags.Enabled;
      set => FeatureFlags.Enabled = value;
    }

    public static bool Overridden {
      get => _hideExpression;
      set => _hideExpression = value;
    }

    public static void ThrowIfLocked() {
      // Throws once the lock is set, for example after PostValidate.
      if (locked) throw new GuardViolationException();
    }

    public static void PostValidate() {
      locked = true;
    }
  }

  public class GuardViolationException : Exception {
  }
}
