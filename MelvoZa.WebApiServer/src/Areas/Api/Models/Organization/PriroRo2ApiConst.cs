namespace MelvoZa.WebApiServer.Areas.Api.Models.Organization
{
    /// <summary>
    /// 组织结构常量
    /// </summary>
    public class PriroRo2ApiConst
    {
        /// <summary>
        /// 未指定性别
        /// </summary>
        public const int GENDER_UNSPECIFIED = 1;
        /// <summary>
        /// 男性
        /// </summary>
        public const int GENDER_MALE = 2;
        /// <summary>
        /// 女性
        /// </summary>
        public const int GENDER_FEMALE = 4;
        /// <summary>
        /// 所有性别
        /// </summary>
        public const int GENDER_ALL = -1;

        /// <summary>
        /// S_SYSTEM 系统自动设置，禁止登录，禁止删除，禁止修改
        /// </summary>
        public const int USER_STATE_SYSTEM = 0;
        /// <summary>
        /// S_NORMAL 可用
        /// </summary>
        public const int USER_STATE_NORMAL = 1;
        /// <summary>
        /// S_INVALID 禁用
        /// </summary>
        public const int USER_STATE_BLOCKED = 2;
        /// <summary>
        /// S_UNVERIFIED 未审核
        /// </summary>
        public const int USER_STATE_CHECKING = 4;
        /// <summary>
        /// 全部用户
        /// </summary>
        public const int USER_STATE_ALL = -1;
    }
}
