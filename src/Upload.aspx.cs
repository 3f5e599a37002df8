/*
 * Saves a file that CKEditor posts to this page and tells the editor where it went. Page_Load
 * proceeds only for a logged-in user or admin. It takes the extension after the last dot, checks
 * it against UploadFileExts, and builds a public path and a physical folder from the site upload
 * directory plus the subfolder FileSavePath returns. JPG and PNG files are watermarked when the
 * watermark module is on: they are saved to a temporary file, then drawn onto the final one. Other
 * files are saved directly, and the public path is handed to the parent window through a
 * registered script block.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvreTix.BLL;
using EvreTix.Components;
using System.Web.SessionState;
public partial class ckeditor_Upload : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Either this user check or the admin check below lets the upload proceed.
    /// </summary>
    protected B_User buser = new B_User();
    protected B_Admin badmin = new B_Admin();
    /// <summary>
    /// Holds the relative save path with backslashes, then forward slashes once it is written into
    /// the client script.
    /// </summary>
    public string UploadPath = "";
    // Only these types are saved: a server page or script under the web root would run there.
    private static readonly string[] UploadFileExts = { "jpg", "jpeg", "png", "gif", "bmp", "txt", "pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "zip", "rar", "mp3", "mp4", "swf", "flv" };
    protected void Page_Load(object sender, EventArgs e)
    {
        
        if (buser.CheckLogin() || badmin.CheckLogin())
       {
           // Reads the file CKEditor posts under the form field "upload"; every later save uses
           // the same field.
           System.IO.Stream stream = Request.Files["upload"].InputStream;
           long fileSize = stream.Length / 1024;
           string fileName = Request.Files["upload"].FileName;
           // A name with no dot ends the request without saving anything or writing a script.
           if (fileName.IndexOf(".") > -1)
           {
               string[] strArrayName = fileName.Split('.');
               // Uses the text after the last dot, so "a.tar.Zip" yields "Zip"; the check
               // lowercases it, but the saved name keeps the client's case.
               string fileExt = strArrayName[strArrayName.Length - 1];
               // A type outside the list ends the request silently, with nothing saved and no
               // callback.
               if (Array.IndexOf(UploadFileExts, fileExt.ToLower()) < 0) return;
               // The client's base name is dropped; only its extension follows the generated name.
               string strFileName = EvreTix.Common.DataSecurity.MakeFileRndName() + "." + fileExt;
               // These replacements turn every separator into a backslash, e.g. "a//b/c" becomes
               // "a\b\c".
               strFileName = strFileName.Replace("//", "/").Replace("\\/", "\\").Replace("/", "\\");
                UploadPath = System.Web.VirtualPathUtility.AppendTrailingSlash(SiteConfig.SiteOption.UploadDir) + FileSavePath(fileExt) + strFileName;
               UploadPath = UploadPath.Replace("//", "/").Replace("\\/", "\\").Replace("/", "\\");

               string strSaveFolder = Request.PhysicalApplicationPath + System.Web.VirtualPathUtility.AppendTrailingSlash(SiteConfig.SiteOption.UploadDir) + FileSavePath(fileExt);
               strSaveFolder = strSaveFolder.Replace("//", "/").Replace("\\/", "\\").Replace("/", "\\");
               EvreTix.Common.FileSystemObject.CreateFileFolder(strSaveFolder, System.Web.HttpContext.Current);
               #region 处理图片水印信息
               if (EvreTix.Components.WaterModuleConfig.WaterConfig.IsUsed == true)
               {
                   // Only jpg and png are marked; jpeg, gif and bmp fall to the direct save below
                   // even with the module on.
                   if (fileExt.ToLower() == "jpg" || fileExt.ToLower() == "png")
                   {
                       // The temp folder differs from the final one only when the path holds
                       // "UserUpload", which FileSavePath adds only with classification on.
                       string tempPath = strSaveFolder.Replace("UserUpload", "WaterTemp");
                       string tempSaveFile = EvreTix.Common.FileSystemObject.CreateFileFolder(tempPath, System.Web.HttpContext.Current) + strFileName;
                       Request.Files["upload"].SaveAs(tempSaveFile);

                       EvreTix.Components.WaterImages objwater = new EvreTix.Components.WaterImages();
                       // WaterClass "1" overlays a logo image from the configured path; any other
                       // value draws text.
                       if (EvreTix.Components.WaterModuleConfig.WaterConfig.WaterClass == "1")
                       {
                           string waterLogo = Request.PhysicalApplicationPath + EvreTix.Components.WaterModuleConfig.WaterConfig.imgLogo;
                           string waterWeiZhi = EvreTix.Components.WaterModuleConfig.WaterConfig.lopostion;
                           int waterPos = EvreTix.Common.DataConverter.CLng(waterWeiZhi);
                           waterLogo = waterLogo.Replace("/", "\\");
                           waterLogo = waterLogo.Replace("\\/", "\\");
                           waterLogo = waterLogo.Replace("\\\\", "\\");
                           // Reads the temporary copy and writes the marked result to the final
                           // folder under the same generated name.
                           objwater.DrawImage(tempSaveFile, waterLogo, strSaveFolder + strFileName);
                       }
                       else
                       {
                           string waterWord = EvreTix.Components.WaterModuleConfig.WaterConfig.WaterWord;
                           string WaterWordType = EvreTix.Components.WaterModuleConfig.WaterConfig.WaterWordType;
                           objwater.DrawFont(tempSaveFile, strSaveFolder + strFileName);
                       }
                   }
                   else
                   {
                       string savepath = Request.PhysicalApplicationPath + System.Web.VirtualPathUtility.AppendTrailingSlash(SiteConfig.SiteOption.UploadDir) + FileSavePath(fileExt);
                       savepath = savepath.Replace("//", "/").Replace("\\/", "\\").Replace("/", "\\");
                       savepath = EvreTix.Common.FileSystemObject.CreateFileFolder(savepath, System.Web.HttpContext.Current) + strFileName;
                       Request.Files["upload"].SaveAs(savepath);
                   }
               }
               else
               {

                   string savepath = Request.PhysicalApplicationPath + System.Web.VirtualPathUtility.AppendTrailingSlash(SiteConfig.SiteOption.UploadDir) + FileSavePath(fileExt);
                   savepath = savepath.Replace("//", "/").Replace("\\/", "\\").Replace("/", "\\");
                   savepath = EvreTix.Common.FileSystemObject.CreateFileFolder(savepath, System.Web.HttpContext.Current) + strFileName;
                   Request.Files["upload"].SaveAs(savepath);
               }


               #endregion
               // With the next line, every backslash becomes a forward slash, e.g. "Up\jpg\a.jpg"
               // becomes "Up/jpg/a.jpg".
               UploadPath = UploadPath.Replace("\\", "\\\\");
               UploadPath = UploadPath.Replace("\\\\", "/");

               // Calls the parent's GetPicurl and CKEditor callback number 1 with the path and a
               // success message.
               this.Page.RegisterClientScriptBlock("script", "<script>window.parent.GetPicurl('" + UploadPath + "');window.parent.CKEDITOR.tools.callFunction(1, '" + UploadPath + "', '上传成功!');</script>");

           }

       }
       else
       {
           // Reached when the combined login check above failed; each role's CheckIsLogin is
           // invoked in turn.
           if (buser.CheckLogin() == false)
           {
               buser.CheckIsLogin();
           }
           if (badmin.CheckLogin() == false)
           {
               badmin.CheckIsLogin();
           }
       }
    }

    #region 上传路径设置及处理
    /// <summary>
    /// 获取文件存储的相对路径
    /// </summary>
    /// <param name="FileExt">文件类型</param>
    /// <returns>相对路径</returns>
    private string FileSavePath(string FileExt)
    {
        // Stays empty when classification is off, so files land directly in the upload directory.
        string FilePath = "";
        //判断是否开启上传文件分类
        if (SiteConfig.SiteOption.EnableUploadFiles == true)
        {
            FilePath = "UserUpload/{$FileType}/{$Year}/{$Month}/";
            // For extension "JPG" in month 3 this gives "UserUpload/jpg/<year>/3/"; the month is
            // not zero-padded, and the replace below turns the slashes into backslashes.
            FilePath = FilePath
                .Replace("{$FileType}", FileExt.ToLower().Replace(".", ""))
                .Replace("{$Year}", DateTime.Now.Year.ToString())
                .Replace("{$Month}", DateTime.Now.Month.ToString()).Replace("\\", "/");
        }

        FilePath = FilePath.Replace("//", "/").Replace("\\/", "\\").Replace("/", "\\");
        return FilePath;

    }
    #endregion
}
