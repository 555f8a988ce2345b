using System.Linq;
using System.Net;
using MelvoZa.PermCtrl;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The text a user wrote made safe to show in a page: its markup characters encoded, so no tag or script
        /// in it runs.
        /// </summary>
        public static string FilterXss(string text)
        {
            return text == null ? null : WebUtility.HtmlEncode(text);
        }

        /// <summary>
        /// Whether a folder the user may not read is still shown in the lists: the user may read a folder below it.
        /// </summary>
        public static bool CanDisplayInList(this IDocPermCalculator calculator, int folderId, int userId, string folderPath)
        {
            string below = folderPath + "\\";
            return Instance.DataProviderManager.DmsFolderDataProvider.Query(f => !f.IsDeleted).Where(f => f.FolderPath.StartsWith(below))
                .Any(f => (calculator.CalculateFolderPerm(f.FolderId, f.FolderPath, f.FolderCreateOperator, userId) & (int)DocPermission.PERM_DOC_READ) != 0);
        }
    }
}
