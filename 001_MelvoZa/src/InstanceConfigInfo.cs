namespace MelvoZa
{
    /// <summary>
    /// The instance's settings as the website reads them.
    /// </summary>
    public class InstanceConfigInfo
    {
    }
}
