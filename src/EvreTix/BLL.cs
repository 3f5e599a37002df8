/*
 * B_User reports whether the current request is forms-authenticated and can redirect to the login
 * page; B_Admin adds nothing.
 */
using System.Web;
using System.Web.Security;
namespace EvreTix.BLL
{
    public class B_User
    {
        public bool CheckLogin()
        {
            return HttpContext.Current.Request.IsAuthenticated;
        }
        public void CheckIsLogin()
        {
            FormsAuthentication.RedirectToLoginPage();
        }
    }
    public class B_Admin : B_User
    {
    }
}
