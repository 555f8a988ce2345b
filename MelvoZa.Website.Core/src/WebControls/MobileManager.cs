/*
 * Builds a map from each user id in the comma-separated "userIdList" request value to an image
 * data URI, using the stored face image or the noavatar.gif file under the web root. The lookup is
 * called with an empty token. An id whose processing throws maps to null. The response always
 * carries result 0 with the map.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace MelvoZa.Website.WebControls
{
    public class MobileManager : RichClientControl
    {
        protected void GetIconList(Dictionary<string, object> result)
        {
            string userIdList =PageHelper.GetRequestValue("userIdList");
            Dictionary<string, string> iconList = new Dictionary<string, string>();
            string[] userids = userIdList.Split(',');
            string token = string.Empty;
            foreach (string item in userids)
            {
                try
                {
                    // int.Parse throws on a non-numeric item, such as the empty string left by a
                    // trailing comma; the catch below then records null for it.
                    var icon = WebsiteUtility.Instance.OrgnizationManagement.GetUserFace(token, int.Parse(item), out var ext);
                    // Dropping the leading dot makes ".png" become "png" for the "data:image/png"
                    // prefix.
                    ext = ext.TrimStart('.');
                    if (icon != null && icon.Length > 0)
                    {
                        var base64 = Convert.ToBase64String(icon);
                        base64 = "data:image/" + ext + ";base64," + base64;
                        iconList[item] = base64;
                    }
                    else
                    {
                        string imagePath = WebsiteUtility.WebRootPath + Path.Combine("external", "useravatar");
                        imagePath = string.Format("{0}{1}noavatar.gif", imagePath, Path.DirectorySeparatorChar);
                        var base64 = Convert.ToBase64String(File.ReadAllBytes(imagePath));
                        base64 = "data:image/" + ext + ";base64," + base64;
                        iconList[item] = base64;
                    }
                }
                catch (Exception)
                {
                    // For a repeated id whose earlier copy succeeded, this keeps the earlier value
                    // instead of replacing it with null.
                    if (!iconList.ContainsKey(item))
                        iconList[item] = null;
                }
            }
            result["result"] = 0;
            result["iconList"] = iconList;
        }
    }
}
