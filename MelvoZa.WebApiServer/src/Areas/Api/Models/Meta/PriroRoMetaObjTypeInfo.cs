/*
 * Groups an object's type memberships with the full list of metadata types and the object's own id
 * and type; nothing here links or checks one against another.
 */
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Areas.Api.Models.Meta
{
    /// <summary>
    /// 类名：EDocMetaObjTypeInfo
    /// 摘要：PriroRo2领域的对象分类信息，包含了对象的基本属性以及一文档类型列表属性集
    /// 文档类型列表属性集即是对象被归入了底下文档类型
    /// </summary>
    public class EDocMetaObjTypeInfo
    {
        /// <summary>
        /// 对象分类信息列表
        /// </summary>
        public List<EDocMetaObjType> MetaObjTypes { get; set; }

        /// <summary>
        /// 元数据列表信息，结合MetaObjTypes用于符合META属性展示,此次记录了所有的文档类型
        /// </summary>
        public IList<EDocMetaType> MetaValues { get; set; }

        public int objId { get; set; }

        public int objType { get; set; }
    }
}
