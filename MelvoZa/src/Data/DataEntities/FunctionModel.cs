using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A function of the administration, a category when it has no parent (table FunctionModel).
    /// </summary>
    public class FunctionModel
    {
        [Key]
        public string ID { get; set; }

        public string Name { get; set; }

        public string ParentId { get; set; }

        public string Url { get; set; }

        public string IconClass { get; set; }

        public bool Target { get; set; }

        public string Command { get; set; }

        public string Remark { get; set; }

        public int Sort { get; set; }

        public string func_name_cn { get; set; }

        public string func_name_tw { get; set; }

        public string func_name_ja { get; set; }

        public string func_name_en { get; set; }
    }
}
