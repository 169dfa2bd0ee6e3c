/*
 * Exposes a PriraraCodeProvider through the designer's IVSMDCodeDomProvider interface. The
 * CodeDomProvider property returns the wrapped instance as given, and the class is hidden from
 * COM.
 */
namespace App.Levels;

[global::System.Runtime.InteropServices.Guid("c8de7fc4-7c82-4d75-a20b-5d96776ee3d8")]
[global::System.Runtime.InteropServices.ComVisible(false)]
public class CodeDomProviderWrapper : global::Microsoft.VisualStudio.Designer.Interfaces.IVSMDCodeDomProvider {
  private global::BranoMex.Prirara.CodeDom.PriraraCodeProvider provider;
  public CodeDomProviderWrapper(global::BranoMex.Prirara.CodeDom.PriraraCodeProvider provider) => this.provider = provider;
  public object CodeDomProvider => provider;
}
