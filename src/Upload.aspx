<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Upload.aspx.cs" Inherits="ckeditor_Upload" %>
<html><body><form id="form1" runat="server"></form></body></html>
