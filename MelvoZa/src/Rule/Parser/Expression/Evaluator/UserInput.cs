using System.Collections.Generic;
using System.ComponentModel;

namespace MelvoZa.Rule.Parser.Expression.Evaluator
{
    /// <summary>
    /// The user a rule is evaluated for.
    /// </summary>
    [Description("User")]
    public class UserInput
    {
        private readonly ICollection<int> departmentIds;

        public UserInput(int userIdentityId, string account, ICollection<int> departmentIds)
        {
            UserIdentityID = userIdentityId;
            Account = account;
            this.departmentIds = departmentIds;
        }

        [Description("User id")]
        public int UserIdentityID { get; }

        [Description("Account")]
        public string Account { get; }

        [Description("Is in the department")]
        public bool InDepartment(int deptId)
        {
            return departmentIds.Contains(deptId);
        }
    }
}
