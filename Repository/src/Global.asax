<%@ Application Language="C#" Inherits="Repository.Global" %>
