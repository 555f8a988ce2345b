/*
 * Holds one object's membership in one metadata type: the object's identifiers, the type id and
 * the metadata values recorded for it. The parameterless and four-argument constructors keep the
 * default empty value list, and the five-argument one swaps in the caller's list. IsHas starts
 * true whatever constructor is used, since none of them set it, and ObjName is only set from
 * outside.
 */
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Areas.Api.Models.Meta
{
    /// <summary>
    /// 类名：EDocMetaObjType
    /// 摘要：EDoc的对象元数据信息实体类，包含了对象的基本属性以及对象的元数据分类
    /// 元数据分类即对象的文档类型。
    /// 一个对象可以属于多种类型。
    /// </summary>
    public class EDocMetaObjType
    {
        public EDocMetaObjType() { }

        public EDocMetaObjType(int objData, int objId, int objType, string typeId)
        {
            this.ObjData = objData;
            this.ObjId = objId;
            this.ObjType = objType;
            this.TypeId = typeId;
        }

        /// <summary>
        /// The caller's list reference is stored itself, not copied, so later changes through
        /// either side are seen by both; passing null replaces the empty default with null.
        /// </summary>
        public EDocMetaObjType(int objData, int objId, int objType, string typeId, List<EDocMetaValue> metaValueList)
        {
            this.ObjData = objData;
            this.ObjId = objId;
            this.ObjType = objType;
            this.TypeId = typeId;
            this._edocMetaValueList = metaValueList;
        }

        /// <summary>
        /// 对象数据，如果是文档即为版本ID（VersionID），其他都为ID（ID）
        /// </summary>
        public int ObjData { get; set; }
        /// <summary>
        /// 对象ID（ID）
        /// </summary>
        public int ObjId { get; set; }

        public string ObjName { get; set; }
        /// <summary>
        /// 对象类型
        /// </summary>
        public int ObjType { get; set; }
        /// <summary>
        /// 元数据类型Id
        /// </summary>
        public string TypeId { get; set; }

        public bool IsHas { get { return _isHas; } set { _isHas = value; } }
        /// <summary>
        /// 元数据值列表
        /// </summary>
        public List<EDocMetaValue> EDocMetaValueList { get { return _edocMetaValueList; } set { _edocMetaValueList = value; } }
        /// <summary>
        /// 元数据值列表
        /// </summary>
        List<EDocMetaValue> _edocMetaValueList = new List<EDocMetaValue>();

        bool _isHas = true;
    }
}
