namespace MelvoZa.Document
{
    /// <summary>
    /// Permission bits of a share beyond preview (1), download (2) and print (4): editing the documents, managing them.
    /// </summary>
    public enum EDp_Share_Product
    {
        Document_Product = 8,
        Admin_Product = 16
    }
}
