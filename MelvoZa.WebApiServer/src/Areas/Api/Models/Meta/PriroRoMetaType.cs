namespace MelvoZa.WebApiServer.Areas.Api.Models.Meta
{
    /// <summary>
    /// 类名：EDocMetaType
    /// 摘要：元数据类型实体类
    /// </summary>
    public class EDocMetaType
    {
        /// <summary>
        /// Permission value sent with the type; its meaning is defined outside this model.
        /// </summary>
        public int AttrPermData { get; set; }
        /// <summary>
        /// 元数据作用范围标志
        /// </summary>
        public int MetaRange { get; set; }

        /// <summary>
        /// Permission value for the type itself, paired with AttrPermData for its attributes.
        /// </summary>
        public int PermData { get; set; }
        /// <summary>
        /// 元数据类型的基类ID
        /// </summary>
        public string TypeBaseId { get; set; }
        /// <summary>
        /// 元数据类型编码，唯一，不能为空
        /// </summary>
        public string TypeCode { get; set; }
        /// <summary>
        /// 元数据类型ID
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 元数据类型名称，名称在子元素分组中需唯一
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// 元数据类型备注
        /// </summary>
        public string TypeRemark { get; set; }
    }
}
