namespace MelvoZa.Document
{
    /// <summary>
    /// An object a user has stuck to the top of a list (a team, by its id).
    /// </summary>
    public class EDoc2StickListInfo
    {
        public string StickObject { get; set; }
    }
}
