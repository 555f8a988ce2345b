namespace MelvoZa
{
    /// <summary>
    /// A mail or message template.
    /// </summary>
    public class ITemplateInfo
    {
    }
}
