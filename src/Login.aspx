<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="ckeditor_Login" %>
<html><body><form id="form1" runat="server">
<asp:TextBox ID="UserName" runat="server" />
<asp:TextBox ID="Password" TextMode="Password" runat="server" />
<asp:Button ID="LoginButton" Text="Sign in" OnClick="LoginButton_Click" runat="server" />
</form></body></html>
