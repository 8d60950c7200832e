namespace EvsaNia.Widgets
{
    public enum MessageBoxCaption
    {
        None,
        Notify,
        Warning,
        Error
    }
}
