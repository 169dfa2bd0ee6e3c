<%@ Application Codebehind="Global.asax.cs" Inherits="$rootnamespace$.MvcApplication" Language="C#" %>
