namespace MelvoZa.Website.Utils
{
    public static partial class CommonHelper
    {
        /// <summary>
        /// The path with its top folder shown by name: PublicRoot as the company's name, PersonalRoot as the personal
        /// space's name (in the request's language); other paths stay as they are.
        /// </summary>
        public static string ReplacetopFolderName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string[] parts = path.Split('\\');
            if (parts[0] == "PublicRoot")
            {
                parts[0] = WebsiteUtility.GetCompanyName();
            }
            else if (parts[0] == "PersonalRoot")
            {
                parts[0] = WebsiteUtility.GetPersonalSpaceName();
            }
            return string.Join("\\", parts);
        }
    }
}
