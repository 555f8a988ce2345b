namespace MelvoZa.Common
{
    /// <summary>
    /// Result codes that the website's document helpers answer.
    /// </summary>
    public static class EDoc2WebCode
    {
        public const int OK = 0;
        public const int DS_TokenInvalid = 4;
        public const int DS_AccessDenyed = 5;
        public const int DS_FileNameFormatError = 7;
        public const int DS_Unknown = 9;
        public const int DS_FileNameIsAlreadyExistsInThisFolder = 610;
        public const int DS_FileExtensionForbidden = 611;
        public const int DS_FileSizeExceedMaxSpace = 618;
        public const int DS_FileSizeExceedMaxFileSize = 619;
        public const int DS_FileNotFound = 701;
        public const int DS_FileVersionNotFoundById = 701;

        /// <summary>
        /// Another user has the file checked out.
        /// </summary>
        public const int DS_FileCheckedOut = 708;
        public const int DS_FolderNotFound = 801;
        public const int DS_FileNameNotFoundByDir = 4401;

        /// <summary>
        /// The call must be sent on to the region's primary server.
        /// </summary>
        public const int WebNeedProxy = 4402;
    }
}
