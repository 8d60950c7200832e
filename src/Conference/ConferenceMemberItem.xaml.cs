/*
 * Member tile control whose code only loads the XAML, a 40-pixel head-image button.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia.Conference
{
    /// <summary>
    /// ConferenceMemberItem.xaml 的交互逻辑
    /// </summary>
    public partial class ConferenceMemberItem : UserControl
    {
        public ConferenceMemberItem()
        {
            InitializeComponent();
        }
    }
}
