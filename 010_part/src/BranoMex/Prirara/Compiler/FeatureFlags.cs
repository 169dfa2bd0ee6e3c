namespace BranoMex.Prirara.Compiler {
  using System;

  public static class FeatureFlags {
    static bool EnableNodes() {
      // PRIRARAFEI takes precedence; CHROMEFEI is read only when PRIRARAFEI is unset.
      var e = Environment.GetEnvironmentVariable("PRIRARAFEI");
      if (e == null) 
        e = Environment.GetEnvironmentVariable("CHROMEFEI");

      if (e == null) 
        return false;

      // Only the exact value "1" enables.
      return e == "1";
    }

    public static bool Enabled = EnableNodes();
  }
}
