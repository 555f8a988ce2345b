namespace MelvoZa.Document
{
    /// <summary>
    /// A file template: its name, the file kept for it in the instance's template folder, and the rules that
    /// make the codes of the files made from it.
    /// </summary>
    public class IFileTemplate
    {
        public string TemplateName { get; set; }

        public string FileName { get; set; }

        public bool IsSystem { get; set; }

        public string TempCodeRules { get; set; }

        public string CfgXml { get; set; }
    }
}
