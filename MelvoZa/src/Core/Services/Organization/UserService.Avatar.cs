using System;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The user's picture (table UserFaceModel).
    /// </summary>
    public partial class UserService
    {
        /// <summary>
        /// Sets the picture of the user (by ID) to the image of that file extension, in place of the one it has.
        /// </summary>
        public void SetAvatar(string operatorId, string userId, byte[] image, string extension)
        {
            var provider = OrgServiceMgr.DataProviderManager.UserFaceDataProvider;
            UserFaceModel face = provider.SelectByPrimaryKeys(userId);
            if (face == null)
            {
                provider.Insert(new UserFaceModel { UserId = userId, Data = Convert.ToBase64String(image), Extension = extension });
            }
            else
            {
                face.Data = Convert.ToBase64String(image);
                face.Extension = extension;
                provider.Update(face);
            }
        }
    }
}
