/*
 * Department tree node for the web client. It holds the id, text and name, parent id, permission
 * value, child departments, tree node type, icon class and open state, plus folder size, share and
 * outgoing settings. Its splitter constant holds the same text that OrganizationModel puts into
 * virtual node ids.
 */
using MelvoZa.Dto.Org;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 部门
    /// </summary>
    public class OrgDepartmentModel
    {
        /// <summary>
        /// 虚拟部门与ID之间的间隔符
        /// </summary>
        public const string VIRTUAL_POSITION_ID_SPLITOR = "_vrtpst";

        public OrgDepartmentModel()
        {
            
        }
        public string id { get; set; }
        public string text { get; set; }
        public string name { get; set; }
        public string parentId { get; set; }
        public long permValue { get; set; }
        public List<OrgDepartmentModel> children { get; set; }
        public MelvoZa.WebApiServer.Models.OrganizationTreeNodeType orgType { get; set; }
        public bool haveChildren { get; set; }
        public string iconCls { get; set; }
        //用户节点的状态，有open(已打开)closed(未打开)两种情况
        public string state { get; set; }

        /// <summary>
        /// 部门最大文档夹大小
        /// </summary>
        public string TopPersonalMaxFolderSize { get; set; }

        /// <summary>
        /// 部门是否可以共享到协作
        /// </summary>
        public int IsShare { get; set; }

        /// <summary>
        /// 部门是否对外
        /// </summary>
        public int IsOutgoing { get; set; }
    }
}
