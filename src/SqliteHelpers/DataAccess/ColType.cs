namespace EvsaNia.SqliteHelpers.DataAccess
{
    public enum ColType
    {
        Text,
        Integer
    }
}
