/*
 * Describes one user row in an import. It adds the personal folder limit, the department name and
 * the import's outcome and message to the UserModel fields.
 */
using System;
using MelvoZa.WebApiServer.Common;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 导入用户模型
    /// </summary>
    public class UserImportModel : UserModel
    {
        //个人文档限额
        public int personFolderSize { get; set; }
        /// <summary>
        /// 是否导入成功
        /// </summary>
        public ActionResultType importResult { get; set; }

        /// <summary>
        /// 导入执行时包含的错误消息
        /// </summary>
        public string importMessage { get; set; }
       /// <summary>
        /// 部门名称
        /// </summary>
        public string deptName { get; set; }

        public UserImportModel()
        {
            // Every new instance gets a fresh GUID string as its id.
            id = Guid.NewGuid().ToString();           
        }
    }
}
