namespace MelvoZa.WebApiServer.Areas.Api.Models.Meta
{
    /// <summary>
    /// 类名：EDocMetaValue
    /// 摘要：元数据值实体类
    /// </summary>
    public class EDocMetaValue
    {
        /// <summary>
        /// 元数据属性ID
        /// </summary>
        public int AttrId { get; set; }
        /// <summary>
        /// 元数据属性层级路径
        /// </summary>
        public string AttrPath { get; set; }
        /// <summary>
        /// 元数据属性值，特殊类型时：
        /// 日期时间，格式为：Y/M/D H:I:S；
        /// 列表，格式为：v|t|||v|t。v为值，t为文本；
        /// 文本，格式为：m|x|c，m为文本内容，x为文档中的起始位置，c为文本长度；
        /// 人员，格式为：v|t|||v|t，v为列表中id前加了一个字母代表职员类型，isuser、isdept、isgroup、ispost，t为文本值；也就是支持多个人员
        /// 安全等级,格式为：v|t,v为值，一般为一个大于0的数值，值越大代表安全等级越高，t为文本值
        /// 数字，支持科学计数法，支持16进制格式，16进制格式以0X开头
        /// 逻辑值，字符串格式，可取的值为：true、T、1、false、F、0
        /// </summary>
        public string AttrValue { get; set; }
        /// <summary>
        /// 对象ID
        /// </summary>
        public int ObjId { get; set; }
        /// <summary>
        /// 对象类型
        /// </summary>
        public int ObjType { get; set; }
    }
}
