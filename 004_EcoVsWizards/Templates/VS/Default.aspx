<%@ Page Language="C#" CodeBehind="$safeitemname$.aspx.cs" Inherits="$rootnamespace$.$safeitemname$" %>
