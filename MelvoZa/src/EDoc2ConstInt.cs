namespace MelvoZa
{
    /// <summary>
    /// Numbers the handlers pass as fixed values.
    /// </summary>
    public static class EDoc2ConstInt
    {
        /// <summary>
        /// The type of a category of favorites that the user makes.
        /// </summary>
        public const int PublicUserId = 1;
    }
}
