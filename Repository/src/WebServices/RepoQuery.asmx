<%@ WebService Language="C#" Class="Repository.WebServices.RepoQuery" %>
