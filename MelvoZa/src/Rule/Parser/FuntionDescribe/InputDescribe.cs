namespace MelvoZa.Rule.Parser.FuntionDescribe
{
    /// <summary>
    /// What a rule condition can name (an input class, its property or method, a method's parameter): its name
    /// and its description in each language.
    /// </summary>
    public class InputDescribe
    {
        public string Define { get; set; }

        public string CnRemark { get; set; }

        public string JpRemark { get; set; }

        public string EnRemark { get; set; }

        public string TwRemark { get; set; }

        /// <summary>
        /// Names the member and gives every language its description.
        /// </summary>
        protected void Describe(string define, string remark)
        {
            Define = define;
            CnRemark = JpRemark = EnRemark = TwRemark = remark;
        }
    }
}
