/*
 * Plain holder for a developer key, a token and an account name.
 */
namespace EvsaNia.User
{
    class DevAccount
    {
        public string developer_key;
        public string token;
        public string account;
    }
}
