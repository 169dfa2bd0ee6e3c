<%@ WebService Language="C#" Class="LicenseService, Licensing" %>
