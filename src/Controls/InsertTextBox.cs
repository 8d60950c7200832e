/*
 * Makes WPF look up InsertTextBox's own default style instead of TextBox's.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia.Controls
{
	public class InsertTextBox : TextBox
    {
        static InsertTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InsertTextBox), new FrameworkPropertyMetadata(typeof(InsertTextBox)));
        }
    }
}
