namespace MelvoZa.Website.Core.Model.VDriveModels.Orgnization
{
    /// <summary>
    ///     返回结果
    /// </summary>
    public class UserPwdStrategyResultInfo : ResultInfo
    {
        /// <summary>
        ///     用户口令策略
        /// </summary>
        public UserPwdStrategy UserPwdStrategy { get; set; }
    }
}
