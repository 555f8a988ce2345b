/*
 * Builds organization tree nodes for the web client from OrganizationInfo, recursing through the
 * Children that are already loaded. Virtual position branches are handled separately: their nodes
 * get generated unique ids and a fixed permission value. Ordinary nodes keep their own id and
 * permission. Each node built from OrganizationInfo starts closed and gets an icon class by type.
 */
using MelvoZa.Dto.Org;
using System;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Models
{
    public class OrganizationModel
    {
        /// <summary>
        /// 虚拟部门与职位ID之间的间隔符
        /// </summary>
        public const string VIRTUAL_POSITION_ID_SPLITOR = "_vrtpst";

        public OrganizationModel()
        {

        }

        /// <summary>
        /// A bare node: its id, name and type, with no children.
        /// </summary>
        public OrganizationModel(string id, string name, OrganizationType orgType)
        {
            // orgType is a plain numeric cast of the OrganizationType, and iconCls, state and
            // permValue are left unset.
            this.id = id;
            this.text = name;
            this.name = name;
            this.orgType = (OrganizationTreeNodeType)orgType;
            this.children = new List<OrganizationModel>();
        }

        public OrganizationModel(OrganizationInfo organizationInfo, MelvoZa.WebApiServer.Models.OrganizationTreeNodeType treeNodeType)
        {
            this.children = new List<OrganizationModel>();

            if (treeNodeType == OrganizationTreeNodeType.VirtualPosition ||
                treeNodeType == OrganizationTreeNodeType.VirtualPositionChildDepartment ||
                treeNodeType == OrganizationTreeNodeType.VirtualPositionChildPosition) {
                // A new GUID keeps the id unique even when the same organization appears under
                // several virtual positions. For example, D1 becomes "D1_vrtpst" followed by a
                // GUID. The id differs on every build.
                this.id = organizationInfo.ID + VIRTUAL_POSITION_ID_SPLITOR + Guid.NewGuid().ToString();
                // Virtual nodes get ModifyAuth regardless of the OrganizationInfo's own
                // PermissionValue.
                this.permValue = (long)PermissionValue.ModifyAuth;

                if (organizationInfo.Children != null) {

                    foreach (OrganizationInfo item in organizationInfo.Children) {
                        // OrganizationType values match OrganizationTreeNodeType values for the types
                        // not remapped below.
                        var childTreeNodeTyp = (OrganizationTreeNodeType)item.OrganizationType;
                        // Department and position children are retyped as virtual child types at
                        // every level. Because those types take the virtual branch of this same
                        // constructor, they too get generated ids and ModifyAuth.
                        if (item.OrganizationType == Dto.Org.OrganizationType.Department) {
                            childTreeNodeTyp = OrganizationTreeNodeType.VirtualPositionChildDepartment;
                        } else if (item.OrganizationType == Dto.Org.OrganizationType.Position ||
                            item.OrganizationType == Dto.Org.OrganizationType.ManagerPosition) {
                            childTreeNodeTyp = OrganizationTreeNodeType.VirtualPositionChildPosition;
                        }
                        this.children.Add(new OrganizationModel(item, childTreeNodeTyp));
                    }
                }
            } else {
                this.id = organizationInfo.ID;
                this.permValue = organizationInfo.PermissionValue;

                // Only Children already present on the OrganizationInfo are used; nothing further
                // is loaded here.
                if (organizationInfo.Children != null) {
                    foreach (OrganizationInfo item in organizationInfo.Children) {
                        this.children.Add(new OrganizationModel(item, (OrganizationTreeNodeType)item.OrganizationType));
                    }
                }
            }

            this.text = organizationInfo.Name;
            this.name = organizationInfo.Name;
            this.parentId = organizationInfo.ParentId;
            this.orgType = treeNodeType;
            this.ManagerPositionId = organizationInfo.ManagerPositionId;
            this.haveChildren = organizationInfo.HaveChildren;
            // Virtual node types match none of these checks and keep a null iconCls.
            if (treeNodeType == OrganizationTreeNodeType.Company) {
                this.iconCls = "treeDeptTopNodeIcon";
            }
            if (treeNodeType == OrganizationTreeNodeType.ManagerPosition || treeNodeType == OrganizationTreeNodeType.Position) {
                this.iconCls = "treePositionNodeIcon";
            }
            if (treeNodeType == OrganizationTreeNodeType.Department) {
                this.iconCls = "treeDeptNodeIcon";
            }
            // Every node is set to closed, whatever haveChildren or its loaded children say.
            this.state = "closed";
        }
        public string id { get; set; }
        public string text { get; set; }
        public string name { get; set; }
        public string parentId { get; set; }
        public string ManagerPositionId { get; set; }
        public long permValue { get; set; }
        public List<OrganizationModel> children { get; set; }
        public MelvoZa.WebApiServer.Models.OrganizationTreeNodeType orgType { get; set; }
        public bool haveChildren { get; set; }
        public string iconCls { get; set; }
        public string state { get; set; }
    }
}
