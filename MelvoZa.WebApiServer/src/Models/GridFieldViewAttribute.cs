/*
 * Attribute that marks a grid view field with its label or label resource name, its formatter and
 * width, and whether it is required.
 */
using System;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 列表视图字段Attribute
    /// </summary>
    public class GridFieldViewAttribute : Attribute
    {
        public string LableResouceName { get; set; }
        public string Lable { get; set; }
        public string Formatter { get; set; }
        public string Width { get; set; }
        public bool Required { get; set; }
    }
}
