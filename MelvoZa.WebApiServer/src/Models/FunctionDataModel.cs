/*
 * Turns a FunctionInfo into a JSON-ready tree node. It copies the id, name, target, command, url,
 * parent id and the four language names, then builds the whole subtree by asking FunctionService
 * for the children of each node in turn.
 */
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using static MelvoZa.WebApiServer.Common.WebUtilities;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace MelvoZa.WebApiServer.Models
{
    public class FunctionDataModel
    {
        public FunctionDataModel() { }


        public FunctionDataModel(FunctionInfo info) {
            this.id = info.ID;

            this.name = info.Name;

            this.target = info.Target;

            this.command = info.Command;

            this.url = info.Url;

            this.parentId = info.ParentId;

            this.func_name_cn = info.func_name_cn;

            this.func_name_en = info.func_name_en;

            this.func_name_tw = info.func_name_tw;

            this.func_name_ja = info.func_name_ja;

            // Each child is built with this same constructor. That means one GetChildren call is
            // made for every node of the subtree, and the recursion stops only at nodes with no
            // children.
            var childrenData = FunctionService.GetChildren(info.ID);
            this.children = childrenData.Select(x => new FunctionDataModel(x)).ToList();
        }
        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public bool target { get; set; }
        public string command { get; set; }
        /// <summary>
        /// Neither constructor sets operation.
        /// </summary>
        public string operation { get; set; }
        public string func_name_cn { get; set; }
        public string func_name_tw { get; set; }
        public string func_name_ja { get; set; }
        public string func_name_en { get; set; }
        public string parentId { get; set; }
        public List<FunctionDataModel> children { get; set; }
    }
}
