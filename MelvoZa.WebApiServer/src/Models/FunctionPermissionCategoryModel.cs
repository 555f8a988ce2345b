/*
 * Builds one category of a member's function permissions. It copies the category FunctionInfo's
 * id, names, target and command. It then turns each direct child function into a
 * FunctionPermissionModel, carrying the permission value that FunctionService returns for that
 * member, member type and child.
 */
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using static MelvoZa.WebApiServer.Common.WebUtilities;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace MelvoZa.WebApiServer.Models
{
    public class FunctionPermissionCategoryModel
    {
        public FunctionPermissionCategoryModel() { }

        public FunctionPermissionCategoryModel(FunctionInfo info, string memberId, MemberType memberType) {
            this.id = info.ID;

            this.name = info.Name;

            this.target = info.Target;

            this.command = info.Command;

            this.func_name_cn = info.func_name_cn;

            this.func_name_en = info.func_name_en;

            this.func_name_tw = info.func_name_tw;

            this.func_name_ja = info.func_name_ja;

            // Only one level is read here: children of the children are not visited, and url and
            // parent id are not copied.
            var childrenFunctionInfo = FunctionService.GetChildren(info.ID);

            this.functions = childrenFunctionInfo.Select(x => {
                // One GetMemberFunction lookup is made per child function, and its PermissionValue
                // is read directly.
                var functionPermission = FunctionService.GetMemberFunction(memberId, memberType, x.ID);
                var functionPermissionModel = new FunctionPermissionModel(x, functionPermission.PermissionValue);
                return functionPermissionModel;
            }).ToList();
        }
        public string id { get; set; }
        public string name { get; set; }
        public bool target { get; set; }
        public string command { get; set; }
        public string func_name_cn { get; set; }
        public string func_name_tw { get; set; }
        public string func_name_ja { get; set; }
        public string func_name_en { get; set; }
        public List<FunctionPermissionModel> functions { get; set; }
    }
}
