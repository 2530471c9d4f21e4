<%@ WebService Language="C#" Class="Repository.Retry" %>
