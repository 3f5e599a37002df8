public partial class ckeditor_Upload
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
