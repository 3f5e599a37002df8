/*
 * Checks the entered credentials against configured forms credentials and, on success, sets a
 * session-only cookie and redirects.
 */
using System;
using System.Web.Security;
public partial class ckeditor_Login : System.Web.UI.Page
{
    protected void LoginButton_Click(object sender, EventArgs e)
    {
        if (FormsAuthentication.Authenticate(UserName.Text, Password.Text))
        {
            FormsAuthentication.RedirectFromLoginPage(UserName.Text, false);
        }
    }
}
