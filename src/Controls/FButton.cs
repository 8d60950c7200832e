using System.Windows.Controls;

namespace EvsaNia.Controls
{
    public class FButton : Button
    {
    }
}
