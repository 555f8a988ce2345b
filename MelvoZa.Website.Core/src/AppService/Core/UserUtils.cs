using System.Collections.Generic;
using System.Reflection;
using MelvoZa.Dto.Org;

namespace MelvoZa.AppService.Core
{
    /// <summary>
    /// Turns users into the dictionaries the website's answers carry.
    /// </summary>
    public static class UserUtils
    {
        /// <summary>
        /// The user's columns (names in camel case, the password left out) and the token the user came with.
        /// </summary>
        public static Dictionary<string, object> GetUserExtDic(UserInfo userInfo, string token)
        {
            var dictionary = new Dictionary<string, object>();
            foreach (PropertyInfo property in userInfo.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.Name == "Password" || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                dictionary[CamelCase(property.Name)] = property.GetValue(userInfo);
            }
            dictionary["token"] = token;
            return dictionary;
        }

        /// <summary>
        /// The name with its leading capitals in lower case ("ID" gives "id", "MainDepartmentId" "mainDepartmentId").
        /// </summary>
        private static string CamelCase(string name)
        {
            int upper = 0;
            while (upper < name.Length && char.IsUpper(name[upper]))
            {
                upper++;
            }
            if (upper > 1 && upper < name.Length)
            {
                upper--;
            }
            return name.Substring(0, upper).ToLowerInvariant() + name.Substring(upper);
        }
    }
}
