using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// Carries the values of a preview request (share and publish codes, platform ...) on to the addresses of the files
    /// the viewer reads, but those that name the file itself.
    /// </summary>
    public static class ExtraParamsReslover
    {
        /// <summary>
        /// The values that name the file read, and so are never carried on.
        /// </summary>
        public static readonly HashSet<string> Exclude = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "x", "fileId", "fileVerId", "convStorKey", "convStorFileType", "pageIndex", "t"
        };

        /// <summary>
        /// The address with the request's values that it has not and that are not excluded added to its query.
        /// </summary>
        public static string AppendExtraParams(string url, Dictionary<string, string> queries)
        {
            int start = url.IndexOf('?');
            var present = start < 0 ? new string[0] : url.Substring(start + 1).Split('&').Select(q => q.Split('=')[0]).ToArray();
            var extra = queries.Where(q => !Exclude.Contains(q.Key) && !present.Contains(q.Key, StringComparer.OrdinalIgnoreCase))
                .Select(q => Uri.EscapeDataString(q.Key) + "=" + Uri.EscapeDataString(q.Value ?? "")).ToList();
            return extra.Count == 0 ? url : url + (start < 0 ? "?" : "&") + string.Join("&", extra);
        }
    }
}
