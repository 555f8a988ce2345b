using MelvoZa.Document;

namespace MelvoZa.Website.Utils
{
    public static partial class CommonHelper
    {
        /// <summary>
        /// A folder name path ("Company\a\b") with its top folder's stored name put as the request's language names
        /// it (the company or personal space name; the stored name stays when the setting has none).
        /// </summary>
        public static string ReplacetopFolderName(string namePath)
        {
            if (string.IsNullOrEmpty(namePath))
            {
                return namePath;
            }
            string[] parts = namePath.Split('\\');
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(1, out IEDoc2Folder company);
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(2, out IEDoc2Folder personal);
            string shown = company != null && parts[0] == company.FolderName ? WebsiteUtility.GetCompanyName()
                : personal != null && parts[0] == personal.FolderName ? WebsiteUtility.GetPersonalSpaceName() : null;
            if (!string.IsNullOrEmpty(shown))
            {
                parts[0] = shown;
            }
            return string.Join("\\", parts);
        }
    }
}
