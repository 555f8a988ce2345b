namespace MelvoZa.Document
{
    /// <summary>
    /// A user's personal top folder, as the list of all personal folders holds it.
    /// </summary>
    public interface IEdoc2AllPersonFileFolder
    {
    }
}
