namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The field of WebClient that WebClient.cs reads; it is declared in WebClient.Form.cs, which is not in the build
    /// yet: delete this part when that file joins.
    /// </summary>
    public partial class WebClient
    {
        private int _topTeamFolderId = 7;
    }
}
