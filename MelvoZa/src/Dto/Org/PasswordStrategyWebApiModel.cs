namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The password rules as the setup page reads and posts them.
    /// </summary>
    public class PasswordStrategyWebApiModel
    {
        public PasswordStrategyWebApiModel()
        {
        }

        public PasswordStrategyWebApiModel(PasswordStrategy strategy)
        {
            allowTryTimes = strategy.AllowTryTimes;
            complicated = strategy.Complicated;
            defaultPassword = strategy.DefaultPassword;
            invalidNotifyDays = strategy.InvalidNotifyDays;
            isForcedModify = strategy.IsForcedModify;
            length = strategy.Length;
            validDays = strategy.ValidDays;
        }

        public int allowTryTimes { get; set; }

        public bool complicated { get; set; }

        public string defaultPassword { get; set; }

        public int invalidNotifyDays { get; set; }

        public bool isForcedModify { get; set; }

        public int length { get; set; }

        public int validDays { get; set; }
    }
}
