using System;
using System.Threading.Tasks;

namespace MelvoZa.Tests
{
    public partial class ServerFixture
    {
        /// <summary>
        /// Adds a user who is no administrator, signs it in and returns its token.
        /// </summary>
        public async Task<string> SignInNewUserAsync()
        {
            string account = "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
            await ExecuteAsync("INSERT INTO UserModel (ID, Account, Name, Password, Status, Role, Gender, PasswordWrongCount, EnablePersonFolder, MaxFolderSzie, PasswordLastChangeTime, CreateTime) "
                + $"VALUES ('{Guid.NewGuid():N}', '{account}', '{account}', UPPER(MD5('Other@2026')), 0, 0, 0, 0, 0, 0, NOW(), NOW())");
            return await SignInAsync(account, "Other@2026");
        }
    }
}
