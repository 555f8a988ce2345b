using System.IO;

namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The folder name (a time) that the uploaded menu code files of the add-menu go in, set by each upload of an
        /// index.js.
        /// </summary>
        public static string AddMenuData { get; set; }

        /// <summary>
        /// The disk path of this node's copy of a file of the shared storage's "external" folder, the one that
        /// CombinePath addresses: CombinPathStorage("usericon", "a.jpg") is "{web root}/external/usericon/a.jpg".
        /// </summary>
        public static string CombinPathStorage(params string[] paths)
        {
            return Path.Combine(WebRootPath, "external", Path.Combine(paths));
        }
    }
}
