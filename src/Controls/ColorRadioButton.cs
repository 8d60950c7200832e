/*
 * Tells WPF to look up a ColorRadioButton style from theme resources instead of the base
 * RadioButton style.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia.Controls
{
    public class ColorRadioButton : RadioButton
    {
        static ColorRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorRadioButton),
            new FrameworkPropertyMetadata(typeof(ColorRadioButton)));
        }
    }
}
