/*
 * Plain holder for a user's id, password and user type.
 */
namespace EvsaNia.User
{
    class DevUserInfo
    {
        public string cylanex_id;
        public string password;
        public string user_type;
    }
}
