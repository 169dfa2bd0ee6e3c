<%@ WebService Language="C#" Class="ActivationService2, Licensing" %>
