namespace System.Windows
{
  public partial class Application {
    public static Application Current { get { return null; } }
    public object TryFindResource(object resourceKey) { return null; }
    public object FindResource(object resourceKey) { return null; }
  }
  public partial class Window {
    public void Close() { }
  }
}
