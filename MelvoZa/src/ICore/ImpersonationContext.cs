using System;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.ICore.Service
{
    /// <summary>
    /// Acts as a user: holds a token signed in for that user (by number) until it is disposed.
    /// </summary>
    public class ImpersonationContext : IDisposable
    {
        private readonly IEDoc2Instance instance;

        public ImpersonationContext(IEDoc2Instance instance, int userId)
        {
            this.instance = instance;
            UserModel user = instance.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.IdentityId == userId);
            Token = Guid.NewGuid().ToString("N");
            instance.DataProviderManager.SignedInUserDataProvider.Insert(new SignedInUserModel { Token = Token, UserId = user?.ID, UserIdentityId = userId, SignInTime = DateTime.Now });
        }

        public string Token { get; }

        public void Dispose()
        {
            instance.EDoc2Managers.SignedInUserManager.Remove(Token);
        }
    }
}
