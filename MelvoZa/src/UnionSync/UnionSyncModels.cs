using System;
using MelvoZa.Scheduler;

namespace MelvoZa.UnionSync
{
    /// <summary>
    /// Another server of this program that plans copy files to: its address and the account that signs in there.
    /// </summary>
    public class UnionSyncModel
    {
        public int SyncId { get; set; }

        public string ServerName { get; set; }

        public string SyncServer { get; set; }

        public string ServerUserName { get; set; }

        public string ServerPwd { get; set; }
    }

    /// <summary>
    /// A plan that copies the files of a folder (or the given files) to a folder of a union server.
    /// </summary>
    public class EDoc2UnionSyncPlan
    {
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        public int JobId { get; set; }

        public JobType JobType { get; set; }

        public int SourceSyncId { get; set; }

        public int TargetSyncId { get; set; }

        public int SourceFolderId { get; set; }

        public int TargetFolderId { get; set; }

        /// <summary>
        /// The files a specified-file plan copies, comma separated (empty: the source folder's files).
        /// </summary>
        public string FileIds { get; set; }

        public int DeleteStrategy { get; set; }

        public int UpdateStrategy { get; set; }

        public string EndOperationId { get; set; }
    }

    /// <summary>
    /// A plan as listed: with the names of its servers and folders and its schedule.
    /// </summary>
    public class UnionSyncPlanDto : EDoc2UnionSyncPlan
    {
        public string SourceFolderRelativePath { get; set; }

        public string SourceUnionSyncName { get; set; }

        public string SourceUnionSyncServer { get; set; }

        public string TargetUnionSyncName { get; set; }

        public string TargetUnionSyncServer { get; set; }

        public string TargetUnionSyncUserName { get; set; }

        public string TargetUnionSyncServerPwd { get; set; }

        public string SourceFolderName { get; set; }

        public string TargetFolderName { get; set; }

        public bool IsEnabled { get; set; }

        public string JobCron { get; set; }

        public string UnionSyncNextFireTime { get; set; }
    }

    public enum UnionTaskStatus
    {
        Running = 0,
        Finished = 1,
        Failed = 2
    }

    public class EDoc2UnionSyncTask
    {
        public int TaskId { get; set; }

        public int PlanId { get; set; }

        public UnionTaskStatus TaskStatus { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// A file (object) copied, or not, by a run.
    /// </summary>
    public class EDoc2UnionSyncLog
    {
        public string LogId { get; set; }

        public int PlanId { get; set; }

        public int TaskId { get; set; }

        public string ObjectId { get; set; }

        public string ObjectName { get; set; }

        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// A page (from 0; size 0: all) of a run's logs.
    /// </summary>
    public class EDoc2UnionSyncLogSearch
    {
        public int TaskId { get; set; }

        public int PageNum { get; set; }

        public int PageSize { get; set; }
    }

    public class EDoc2UnionSyncConfig
    {
        public int PlanId { get; set; }

        public int ThreadCount { get; set; }

        public int ByteSize { get; set; }

        public int ProgressFileSize { get; set; }
    }

    /// <summary>
    /// What to do with a file of the same name in the target folder, as the plan passes it on.
    /// </summary>
    public enum UnionUpdateStrategy
    {
    }

    /// <summary>
    /// A file put into a folder through the union API, whole.
    /// </summary>
    public class UnionPutObjectRequest
    {
        public long ContentLength { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public int FolderId { get; set; }

        public string FileRemark { get; set; }

        public UnionUpdateStrategy UpdateStrategy { get; set; }

        public string Token { get; set; }
    }

    /// <summary>
    /// A part of a file put through the union API; the last part makes the file.
    /// </summary>
    public class UnionUploadPartObjectRequest : UnionPutObjectRequest
    {
        public bool IsFirstPart { get; set; }

        public bool IsLastPart { get; set; }

        public string UploadId { get; set; }
    }

    public class UnionException : Exception
    {
        public UnionException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    public class UnionSyncResponse
    {
        public int ErrorCode { get; set; }

        public string ErrorMsg { get; set; }
    }
}
