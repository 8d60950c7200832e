/*
 * Supplies attached properties that styles and templates read for icons, watermark text, focus and
 * hover brushes, corner radius and extra template content. It also provides a clear-item
 * mechanism. Setting IsClearItemEnabled on an FButton adds one shared command binding to that
 * button. Running ClearItemCommand with a ComboBox as the parameter removes the ComboBoxItem
 * holding the button and then raises AttachEvent.ClearItem on the ComboBox. The static constructor
 * must build that binding before any button receives it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvsaNia.DpProperty
{
    public class AttachProperty
    {
        #region 依赖属性
        public static readonly DependencyProperty ImageSourceProperty =
          DependencyProperty.RegisterAttached("ImageSource", typeof(ImageSource), typeof(AttachProperty), new PropertyMetadata());
        public static void SetImageSource(DependencyObject element, ImageSource value) { element.SetValue(ImageSourceProperty, value); }
        public static ImageSource GetImageSource(DependencyObject element) { return (ImageSource)element.GetValue(ImageSourceProperty); }

        public static readonly DependencyProperty FocusBackgroundProperty =
          DependencyProperty.RegisterAttached("FocusBackground", typeof(Brush), typeof(AttachProperty), new PropertyMetadata());
        public static void SetFocusBackground(DependencyObject element, Brush value) { element.SetValue(FocusBackgroundProperty, value); }
        public static Brush GetFocusBackground(DependencyObject element) { return (Brush)element.GetValue(FocusBackgroundProperty); }

        public static readonly DependencyProperty FocusBorderBrushProperty =
          DependencyProperty.RegisterAttached("FocusBorderBrush", typeof(Brush), typeof(AttachProperty), new PropertyMetadata());
        public static void SetFocusBorderBrush(DependencyObject element, Brush value) { element.SetValue(FocusBorderBrushProperty, value); }
        public static Brush GetFocusBorderBrush(DependencyObject element) { return (Brush)element.GetValue(FocusBorderBrushProperty); }

        /// <summary>
        /// Unlike the other brushes, this one defaults to Transparent, is inherited by descendants
        /// and causes a re-render on change, so templates deeper in the tree can read it without
        /// setting it themselves.
        /// </summary>
        public static readonly DependencyProperty MouseOverBorderBrushProperty =
          DependencyProperty.RegisterAttached("MouseOverBorderBrush", typeof(Brush), typeof(AttachProperty), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        public static void SetMouseOverBorderBrush(DependencyObject element, Brush value) { element.SetValue(MouseOverBorderBrushProperty, value); }
        /// <summary>
        /// The attribute only limits where designers offer this property; it can still be set on
        /// any element.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static Brush GetMouseOverBorderBrush(DependencyObject element) { return (Brush)element.GetValue(MouseOverBorderBrushProperty); }

        public static readonly DependencyProperty CornerRadiusProperty =
          DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(AttachProperty), new PropertyMetadata());
        public static void SetCornerRadius(DependencyObject element, CornerRadius value) { element.SetValue(CornerRadiusProperty, value); }
        public static CornerRadius GetCornerRadius(DependencyObject element) { return (CornerRadius)element.GetValue(CornerRadiusProperty); }

        /// <summary>
        /// The empty default lets bindings show no watermark without a null check.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
          DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(AttachProperty), new PropertyMetadata(""));
        public static void SetWatermark(DependencyObject element, string value) { element.SetValue(WatermarkProperty, value); }
        public static string GetWatermark(DependencyObject element) { return (string)element.GetValue(WatermarkProperty); }

        /// <summary>
        /// Defaults to 12.0, so an icon has a size even when no style sets one.
        /// </summary>
        public static readonly DependencyProperty FIconSizeProperty =
          DependencyProperty.RegisterAttached("FIconSize", typeof(double), typeof(AttachProperty), new PropertyMetadata(12.0));
        public static void SetFIconSize(DependencyObject element, double value) { element.SetValue(FIconSizeProperty, value); }
        public static double GetFIconSize(DependencyObject element) { return (double)element.GetValue(FIconSizeProperty); }

        public static readonly DependencyProperty FIconMarginProperty =
          DependencyProperty.RegisterAttached("FIconMargin", typeof(Thickness), typeof(AttachProperty), new PropertyMetadata());
        public static void SetFIconMargin(DependencyObject element, Thickness value) { element.SetValue(FIconMarginProperty, value); }
        public static Thickness GetFIconMargin(DependencyObject element) { return (Thickness)element.GetValue(FIconMarginProperty); }

        public static readonly DependencyProperty FIconProperty =
          DependencyProperty.RegisterAttached("FIcon", typeof(string), typeof(AttachProperty), new PropertyMetadata(""));
        public static void SetFIcon(DependencyObject element, string value) { element.SetValue(FIconProperty, value); }
        public static string GetFIcon(DependencyObject element) { return (string)element.GetValue(FIconProperty); }

        /// <summary>
        /// Holds a whole ControlTemplate, so a style can place extra content, such as a button,
        /// inside the control's template.
        /// </summary>
        public static readonly DependencyProperty AttachContentProperty =
          DependencyProperty.RegisterAttached("AttachContent", typeof(ControlTemplate), typeof(AttachProperty), new PropertyMetadata());
        public static void SetAttachContent(DependencyObject element, ControlTemplate value) { element.SetValue(AttachContentProperty, value); }
        public static ControlTemplate GetAttachContent(DependencyObject element) { return (ControlTemplate)element.GetValue(AttachContentProperty); }
        #endregion

        /// <summary>
        /// Default false; the change callback wires up clearing only when the property is set on an
        /// FButton.
        /// </summary>
        public static readonly DependencyProperty IsClearItemEnabledProperty =
        DependencyProperty.RegisterAttached("IsClearItemEnabled", typeof(bool), typeof(AttachProperty),
        new PropertyMetadata(false,new PropertyChangedCallback(IsClearItemEnabledChanged)));

       [AttachedPropertyBrowsableForType(typeof(ComboBoxItem))]
        public static bool GetIsClearItemEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsClearItemEnabledProperty);
        }
        public static void SetIsClearItemEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsClearItemEnabledProperty, value);
        }

        /// <summary>
        /// Elements that are not FButtons are ignored. The single static binding instance is added
        /// to the button's own CommandBindings, so the command resolves on the button that raised
        /// it.
        /// </summary>
        private static void IsClearItemEnabledChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            Controls.FButton fb = element as Controls.FButton;
            if (e.OldValue != e.NewValue && fb != null)
            {
               if ((bool)e.NewValue) fb.CommandBindings.Add(ClearItemCommandBinding);
               else fb.CommandBindings.Remove(ClearItemCommandBinding);
            }
        }

        /// <summary>
        /// Created once in the static constructor and shared by every clear button; templates bind
        /// a button's Command to it.
        /// </summary>
        public static RoutedUICommand ClearItemCommand { get; private set; }
        private static readonly CommandBinding ClearItemCommandBinding;
        /// <summary>
        /// The binding is built here and its Executed handler is attached once, so every button
        /// that receives it calls ClearItemClick.
        /// </summary>
        static AttachProperty()
        {
            ClearItemCommand = new RoutedUICommand();
            ClearItemCommandBinding = new CommandBinding(ClearItemCommand);
            ClearItemCommandBinding.Executed += new ExecutedRoutedEventHandler(ClearItemClick);
        }
        /// <summary>
        /// Expects the button as sender and the owning ComboBox as CommandParameter; any other
        /// parameter does nothing. ContainerFromElement walks up from the button to the
        /// ComboBoxItem that contains it.
        /// </summary>
        private static void ClearItemClick(object sender, ExecutedRoutedEventArgs e)
        {
            Controls.FButton fb = sender as Controls.FButton;
            if (fb == null) return;
            FrameworkElement fe= e.Parameter as FrameworkElement;
            if (fe == null) return;
            if (fe is ComboBox)
            {
                ComboBox combo = fe as ComboBox;
                var comboBoxItem = combo.ContainerFromElement((Controls.FButton)sender) as ComboBoxItem;
                // Removing from Items assumes the ComboBoxItem itself is the item in the list.
                combo.Items.Remove(comboBoxItem);
                   // The removed item's content text is passed as the event source, so ClearItem
                   // handlers read which entry was cleared from the event arguments.
                   RoutedEventArgs clearArgs = new RoutedEventArgs(AttachEvent.ClearItemEvent, comboBoxItem.Content.ToString());
                   combo.RaiseEvent(clearArgs);
            }
        }

        /// <summary>
        /// A plain flag with no callback and a default of false, for templates to read; nothing in
        /// this class acts on it.
        /// </summary>
        public static readonly DependencyProperty IsDeleteItemEnabledProperty =
      DependencyProperty.RegisterAttached("IsDeleteItemEnabled", typeof(bool), typeof(AttachProperty),
      new PropertyMetadata(false));
        public static void SetIsDeleteItemEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsDeleteItemEnabledProperty, value);
        }
        public static bool GetIsDeleteItemEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsDeleteItemEnabledProperty);
        }

    }
}
