/*
 * Helpers over the document service in WebsiteUtility: one checks whether a file id counts as
 * deleted, one loads a file or folder by id into a new DocumentInfo, and one writes the caller's
 * permission onto a DocumentInfo. FillDocuemntInfo passes the loaded object to an optional
 * callback whose signature matches FillPermission once a token is bound, so a caller can fill and
 * set permission in one pass.
 */
using MelvoZa.Document;
using MelvoZa.Website.Core.Model.VDriveModels.Document;
using System;

namespace MelvoZa.Website.Core.Utils.VDriveUtils
{
    public class DocUtil
    {
        /// <summary>
        /// 判断文件是否被删除
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns>true：被删除</returns>
        public static bool CheckFileIsDeleted(string token, int fileId)
        {
            // Non-positive ids return false without any lookup.
            if (fileId <= 0)
            {
                return false;
            }
            // Defaults to deleted, so a non-zero return code, a null file or a non-positive FileId
            // all yield true.
            bool isDeleted = true;
            IEDoc2File file;
            if (WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out file) == 0 && file != null && file.FileId > 0)
            {
                try
                {
                    if (file.IsDeleted == false)
                    {
                        isDeleted = false;
                    }
                }
                catch
                {
                    // If reading IsDeleted throws, the file is treated as not deleted.
                    isDeleted = false;
                }
            }
            return isDeleted;
        }


        public static DocumentInfo FillDocuemntInfo(int docTypeValue, int docId, Func<int, DocType> fun, Action<DocumentInfo, object> filled = null)
        {
            DocumentInfo dc = new DocumentInfo();
            BuilderInfoUtil bit = new BuilderInfoUtil();
            ObjectUtil objectUtil = new ObjectUtil();

            IEDoc2File file;
            IEDoc2Folder folder;
            // fun turns the raw type value into a DocType; any result other than Folder or File
            // leaves dc as freshly constructed.
            switch (fun(docTypeValue))
            {
                case DocType.Folder:
                    {
                        // On a non-zero return code dc stays unfilled and filled is not called.
                        if (WebsiteUtility.Instance.DocumentManagement.GetFolderById(docId, out folder) == 0)
                        {
                            bit.FolderToDocumentInfo(folder, dc);
                            if (filled != null)
                            {
                                // The loaded folder is passed as object, so the callback must cast
                                // it back.
                                filled(dc, folder);
                            }
                        }
                    }
                    break;
                case DocType.File:
                    {

                        // This lookup takes no token, unlike the one in CheckFileIsDeleted.
                        if (WebsiteUtility.Instance.DocumentManagement.GetFileById(docId, out file) == 0)
                        {
                            bit.FileToDocuemntInfo(file, dc);
                            if (filled != null)
                            {
                                filled(dc, file);
                            }
                        }
                    }
                    break;
            }
            return dc;
        }

        /// <summary>
        /// obj must match dc.DocType: an IEDoc2File for files, an IEDoc2Folder for folders, or the
        /// cast throws.
        /// </summary>
        public static void FillPermission(string token, DocumentInfo dc, object obj)
        {

            // DocType is compared as an int against the enum values; any other value leaves
            // Permission unchanged.
            switch (dc.DocType)
            {
                case (int)DocType.File:
                    {
                        var file = (IEDoc2File)obj;
                        int permission;
                        WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, file.FileId, out permission, "");
                        dc.Permission = permission;
                    }
                    break;
                case (int)DocType.Folder:
                    {
                        var folder = (IEDoc2Folder)obj;
                        int permission;
                        WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.FolderId, out permission);
                        dc.Permission = permission;
                    }
                    break;
            }

        }

    }
}
