using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Elrora.Licensing.ExternalLicenseServer
{
    /// <summary>
    /// The culture header as the client sends it to a licence server.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(Namespace = "http://licensing-server.example/licensing/")]
    public class LicenseCultureSoapHeader : SoapHeader
    {
        public string CultureName;
    }
}

/// <summary>
/// SOAP client of a licence server named by LicenseSearchAttribute or the registry: asks it for
/// the licences of an assembly on this machine.
/// </summary>
[WebServiceBinding(Name = "LicenseServerSoap", Namespace = "http://licensing-server.example/licensing/")]
[DesignerCategory("code")]
internal class LicenseServerProxy : SoapHttpClientProtocol
{
    public Elrora.Licensing.ExternalLicenseServer.LicenseCultureSoapHeader licenseCultureSoapHeaderValue;

    /// <summary>
    /// The licence file (XML) the server issues for the assembly on the machine with systemId.
    /// </summary>
    [SoapHeader("licenseCultureSoapHeaderValue", Direction = SoapHeaderDirection.InOut)]
    [SoapDocumentMethod("http://licensing-server.example/licensing/Verify", RequestNamespace = "http://licensing-server.example/licensing/", ResponseNamespace = "http://licensing-server.example/licensing/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string Verify(string key, string assemblyName, string systemId)
    {
        object[] results = Invoke("Verify", new object[] { key, assemblyName, systemId });
        return (string)results[0];
    }
}
