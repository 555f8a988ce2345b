namespace MelvoZa.PermCtrl.FuncPerm
{
    /// <summary>
    /// A function, or the right of a user or group on it.
    /// </summary>
    public class EDoc2Function : IEDoc2Function, IEDoc2UserFunction, IEDoc2GroupFunction
    {
        public int FuncId { get; set; }

        public string FuncName { get; set; }

        public string FuncRemark { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public int PermData { get; set; }
    }
}
