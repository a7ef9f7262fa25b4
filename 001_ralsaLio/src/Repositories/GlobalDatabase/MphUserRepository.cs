/*
 * Upserts a user received as a DTO into the global database. The DTO is mapped to an MphUser, and
 * a name-changed event is published when an existing user's FullName differs from the stored one.
 */
using ralsaLio.Api.Models;
using ralsaLio.Events;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;

namespace ralsaLio.Repositories.GlobalDatabase
{
    public class MphUserRepository: GlobalDatabaseRepositoryBase<MphUser>
    {
        public void InsertOrUpdate(UserInfoDto userInfo)
        {
            if (userInfo == null) return;
            var user = MapperProvider.Mapper.Map<UserInfoDto, MphUser>(userInfo);

            //if user with same id exist, update, else insert
            if (Exists(user.Id))
            {
                // The stored row is read before Update overwrites it, because its old FullName is
                // needed for the comparison below.
                var databaseUser = Get(user.Id);
                Update(user);
                //if name has changed publish event
                if (databaseUser.FullName != user.FullName)
                    EventSystem.Publish<MphUserNameChangedEvent, MphUser>(user);
            }
            else
            {
                Insert(user);
            }
        }
    }
}
