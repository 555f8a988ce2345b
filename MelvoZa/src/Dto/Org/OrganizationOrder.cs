using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The column a list of users is sorted by.
    /// </summary>
    public enum OrganizationOrder
    {
        DefaultOrder = 0,
        Name, Account, Code, Email, Birthday, ExpirationTime, Fax, Gender, MainPositionId, MainPosition, MainDepartment,
        Mobile, Status, Telephone, ByPositionName, ByDepartmentName,
        UserNameAZAsc, UserAccountAZAsc, UserTelAZAsc, UserMobileAZAsc, UserBirthday, UserEmailAZAsc, UserEndTimeAZAsc,
        UserFaxAZAsc, UserGenderAZAsc, UserMaxFolderSizeAZAsc, UserNumberAZAsc, UserStatusAZAsc, UserDeptIdAZAsc,
        UserUserPositionAZAsc
    }
}
