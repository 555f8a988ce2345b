using MelvoZa.Document;

namespace MelvoZa.Website.Core.OnlineEditing
{
    /// <summary>
    /// The states of a file that online editing sets and checks (FileState).
    /// </summary>
    public static class EDocFileState
    {
        public const int NORMAL = (int)EDoc2FileStatus.Normal;

        /// <summary>
        /// Checked out by a client program.
        /// </summary>
        public const int EDITING_CLIENT = (int)EDoc2FileStatus.CheckedOut;

        /// <summary>
        /// Open in an online editing server.
        /// </summary>
        public const int ONLINE = 7;
    }

    /// <summary>
    /// The file states of an Office Online view.
    /// </summary>
    public enum FileStatus
    {
        Normal = EDocFileState.NORMAL,
        OosView = EDocFileState.ONLINE
    }

    /// <summary>
    /// The version an online editing server opens: the current one or an older one.
    /// </summary>
    public enum VerTypes
    {
        CurVer = 0,
        HistoryVer = 1
    }

    /// <summary>
    /// Why a file can't be edited online (ALLOW: it can).
    /// </summary>
    public static class OnlineEditingCheckCode
    {
        public const int ALLOW = 0;
        public const int PERM = 2;
        public const int IS_DELETED = 3;
        public const int NOT_LAST_FILE_VER = 4;
        public const int FILE_STATE = 5;
        public const int FILE_STATE_EDITING_CLIENT = 6;
        public const int FILE_STATE_EDITING_ONLINE_WITH_CUR_SINGLE_DISABLE_WITH_EDIT_PERM = 7;
        public const int CUR_DISABLE = 8;
        public const int ATTACHMENT = 9;
        public const int UPDATE_PROCESS_BIND = 10;
    }
}
