using System;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The grades users give folders (entry type 1) and files (2), table DmsGrade: each user grades an entry once.
    /// </summary>
    internal static class EntryGrades
    {
        /// <summary>
        /// The sum and the number of the entry's grades.
        /// </summary>
        public static int Get(IEDoc2Instance instance, string token, int entryType, int entryId, ref int gradeSum, ref int gradeCount)
        {
            int result = instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result == (int)EDocErrorCode.Success)
            {
                var grades = instance.DataProviderManager.DmsGradeDataProvider.Query(g => g.EntryType == entryType && g.EntryId == entryId);
                gradeSum = grades.Sum(g => g.Grade);
                gradeCount = grades.Count;
            }
            return result;
        }

        /// <summary>
        /// Stores the user's grade; Unsuccessful when the user has graded the entry already. Then the sum and count.
        /// </summary>
        public static int Set(IEDoc2Instance instance, string token, int entryType, int entryId, int grade, ref int gradeSum, ref int gradeCount)
        {
            bool canSet = false;
            int result = CanSet(instance, token, entryType, entryId, ref canSet);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (canSet)
            {
                instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
                instance.DataProviderManager.DmsGradeDataProvider.Insert(new DmsGradeDataEntity { EntryType = entryType, EntryId = entryId, UserId = user.IdentityId, Grade = grade, GradeTime = DateTime.Now });
            }
            Get(instance, token, entryType, entryId, ref gradeSum, ref gradeCount);
            return canSet ? result : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// Whether the token's user has not graded the entry yet.
        /// </summary>
        public static int CanSet(IEDoc2Instance instance, string token, int entryType, int entryId, ref bool canSet)
        {
            int result = instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result == (int)EDocErrorCode.Success)
            {
                int userId = user.IdentityId;
                canSet = instance.DataProviderManager.DmsGradeDataProvider.QueryCount(g => g.EntryType == entryType && g.EntryId == entryId && g.UserId == userId) == 0;
            }
            return result;
        }
    }
}
