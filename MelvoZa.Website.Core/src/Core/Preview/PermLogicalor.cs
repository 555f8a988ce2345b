/*
 * Decides whether the current user may preview and print a file, and writes both answers into the
 * preview result. PreviewLogical sets canPrint and canPreview, and marks the status as error when
 * preview is refused. Permissions form a bit mask worked out on first use and cached in
 * fileCurrentPerm: bit 3 is preview, bit 4 print, bit 5 download and bit 18 viewing drafts. When
 * an entry inside a compressed archive is viewed, the checks use that entry's file and version
 * instead of the archive's.
 */
using MelvoZa.Document;
using System.Linq;

namespace MelvoZa.Website.Core.Preview
{
    public class PermLogicalor : BasePreviewLogicalor
    {

        #region IPreviewLogicalor 成员

        /// <summary>
        /// 0 means not yet computed, so a real result of 0 is computed again on every access.
        /// </summary>
        private int fileCurrentPerm;

        /// <summary>
        /// 文件权限-是否能下载
        /// </summary>
        public bool IsDownloadPerm
        {
            get
            {
                // Download needs bit 5 (32): a mask of 40 passes, and a mask of 8 does not.
                return (FileCurrentPerm & (1 << 5)) == (1 << 5);
            }
        }
        /// <summary>
        /// 文件的权权限
        /// </summary>
        public int FileCurrentPerm
        {
            get
            {
                if (this.fileCurrentPerm == 0)
                {
                    int attachRootfolder;
                    WebsiteUtility.Instance.DocumentManagement.GetAttachRootId(out attachRootfolder);
                    IEDoc2File targetFile = PreviewContext.EDoc2File;
                    //如果是解压的 文件不读压缩包的父目录权限
                    if (PreviewContext.IsViewCompressed)
                        targetFile = PreviewContext.AtEDoc2File;
                    // Files directly under the attachment root take their rights from the
                    // attachment parent calculation, and if that call fails the field stays 0.
                    // Other files use the normal calculation.
                    if (targetFile.ParentFolderId == attachRootfolder)
                    {
                        int fileShowperm;
                        //附件文件库的附件类型-附件文件共享标识，
                        if (WebsiteUtility.Instance.DocumentManagement.CalculateAttachParentFilePermission(PreviewContext.Token, targetFile.FileId, out fileShowperm) == OperatingResult.OperateSuccess)
                            this.fileCurrentPerm = fileShowperm;
                    }
                    else
                        WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(PreviewContext.Token, targetFile, ref this.fileCurrentPerm);
                }
                return this.fileCurrentPerm;
            }
        }
        /// <summary>
        /// 是否有预览权限
        /// </summary>
        public bool IsHavePreviewPerm
        {
            get
            {
                //是否有预览权限
                IEDoc2File file = PreviewContext.EDoc2File;
                IEDoc2FileVer fileVer = PreviewContext.FileVer;
                int fileId = PreviewContext.FileId;
                int verId = PreviewContext.FileVerId;
                if (PreviewContext.IsViewCompressed)//查看压缩文件时
                {
                    file = PreviewContext.AtEDoc2File;
                    fileVer = PreviewContext.AtEDoc2FileVer;
                    verId = PreviewContext.CompressedFileVerId;
                    fileId = PreviewContext.CompressedFileId;
                }
                // The share and publish checks can each refuse preview at once; passing them
                // leaves the decision to the bit test at the end.
                if (PreviewContext.IsDocShare)
                {
                    //共享状态下有额外的权限验证
                    if (!WebsiteUtility.Instance.ShareManagement.IsMatchSharePermission(fileId, PreviewContext.GetParams().ShareCode, WebsiteUtility.CurrentUserToken))
                    {
                        return false;
                    }
                    if (!WebsiteUtility.Instance.ShareManagement.IsMatchSecStrategy(file.SecurityLevelId, WebsiteUtility.CurrentUserToken))
                    {
                        return false;
                    }
                }
                if (PreviewContext.IsFolderPublish)
                {
                    IEDoc2FilePublish filePublish;
                    if (WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(PreviewContext.GetParams().Code, out filePublish) != OperatingResult.OperateSuccess || filePublish == null)
                    {
                        return false;
                    }
                    else
                    {
                        //文件不在发布目录里
                        if (file.FilePath.Split('\\').ToList().Contains(filePublish.FolderId.ToString()) == false)
                        {
                            return false;
                        }
                    }
                }

                if (PreviewContext.IsFilePublish)
                {
                    System.Collections.Generic.List<IEDoc2FilePublishDetail> publishDetails;
                    if (WebsiteUtility.Instance.DocumentManagement.GetPublishFilesByCode(PreviewContext.GetParams().Code, out publishDetails) != OperatingResult.OperateSuccess || publishDetails == null)
                    {
                        return false;
                    }
                    if (publishDetails.Select(x => x.FileId).Contains(fileId) == false)
                    {
                        return false;
                    }
                }
                // A version other than the current one uses the version permission call, and the
                // current version uses the file call. With no version, the cached FileCurrentPerm
                // is used.
                int fp = -1;
                if (verId > 0)
                {
                    if (file.FileCurVerId != verId)
                        WebsiteUtility.Instance.DocumentManagement.CalculateFileVerPerm(PreviewContext.Token, file.FileId, out fp);
                    else
                        WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(PreviewContext.Token, file.FileId, out fp);
                }
                else if (file != null)
                {
                    fp = FileCurrentPerm;
                }
                // A file with no current version, or a version whose sub-version number is not 0,
                // is refused unless the draft bit (1 << 18) is set. A null version is always
                // refused.
                if (file.FileCurVerId == 0 && !IsViewDraft)
                {
                    //没有版本文件直接返回false，因为文件可以加密版本，但是预览内容是草稿
                    return false;
                }
                if (fileVer == null || (fileVer.File_SubVerNum != 0 && !IsViewDraft))
                {//说明有草稿版本
                    return false;
                }
                // Preview needs bit 3 (8): fp 40 (32 + 8) passes, and fp 32 does not.
                return (fp & (1 << 3)) == (1 << 3);
            }
        }
        /// <summary>
        /// 是否可以浏览文档草稿版本
        /// </summary>
        public bool IsViewDraft
        {
            get
            {
                return (FileCurrentPerm & (1 << 18)) > 0;
            }
        }
        /// <summary>
        /// 是否能打印
        /// </summary>
        public bool CanPrint
        {
            get
            {
                // Print needs bit 4 (16) and is refused for file publish, folder publish and mail
                // attachment previews, whatever the bits say.
                return (FileCurrentPerm & (1 << 4)) == (1 << 4) && !PreviewContext.IsFilePublish && !PreviewContext.IsFolderPublish && !PreviewContext.IsMailAttachment;
            }
        }

        public override PreviewHandle PreviewContext { get; set; }

        public override IPreviewLogicalor NextLogicalor { get; set; }

        public override PreviewResult PreviewLogical(PreviewResult previewResult)
        {
            // Creates data when it is missing so the flags below can be set.
            if (previewResult.data == null)
                previewResult.data = new PreviewPara();
            previewResult.data.canPrint = CanPrint;
            //能否查看
            previewResult.data.canPreview = IsHavePreviewPerm;
            if (!previewResult.data.canPreview)
                previewResult.status = "error";
            return previewResult;
        }
        #endregion
    }
}
