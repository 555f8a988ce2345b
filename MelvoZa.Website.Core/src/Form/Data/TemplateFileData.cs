namespace MelvoZa.Form.Data
{
    /// <summary>
    /// A form template file of a template folder.
    /// </summary>
    public class TemplateFileData
    {
    }
}
