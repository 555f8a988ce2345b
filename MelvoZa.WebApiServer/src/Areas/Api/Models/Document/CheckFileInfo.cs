using Newtonsoft.Json;

namespace MelvoZa.WebApiServer.Areas.Api.Models.Document
{
    /// <summary>
    /// Property names follow the WOPI CheckFileInfo response, so a WOPI client can only read them
    /// if these names stay exactly as written.
    /// </summary>
    public class CheckFileInfo
    {
        // The name of the file, without the path.
        public string BaseFileName { get; set; }

        // This string indicates that host (and user) uniquely identifies the file 
        // owner.  
        public string OwnerId { get; set; }

        // Size: the file size in bytes, expressed as a signed long integer.
        public long Size { get; set; }

        // SHA256: This string indicates the SHA-256 hash value of the file, formatted 
        // as a base64-encoded string.
        public string SHA256 { get; set; }

        // Version: A version identifier of the document. This identifier is totally 
        // opaque to the WOPI clients, and totally under the WOPI applications control. 
        // The only guarantee is that the version string will always change when the 
        // content of the document that is stored in the ECM changes.
        public string Version { get; set; }

        // This boolean flag is true when the WOPI client should disable printing.
        public bool DisablePrint { get; set; }

        /// <summary>
        /// When true the WOPI client should not allow editing in the browser.
        /// </summary>
        public bool WebEditingDisabled { get; set; }

        /// <summary>
        /// When true the file is opened read-only for this user.
        /// </summary>
        public bool ReadOnly { get; set; }
    }
}
