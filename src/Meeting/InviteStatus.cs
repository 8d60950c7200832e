namespace EvsaNia.Meeting
{
    public enum InviteStatus
    {
        DEFAULT = 0
    }
}
