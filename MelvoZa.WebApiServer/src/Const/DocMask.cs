namespace MelvoZa.WebApiServer.Const
{
    /// <summary>
    /// What the folder tree loads: the folder itself and/or its children (bit flags of "loadType").
    /// </summary>
    public enum DocMask
    {
        Me = 1,
        Children = 2
    }
}
