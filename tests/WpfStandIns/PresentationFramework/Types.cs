// Generated type-only stand-ins: the WPF types the app and the tests name, with their base types, no behaviour.
#pragma warning disable
namespace Microsoft.Win32 {
  public partial class CommonDialog {
  }
  public partial class FileDialog : global::Microsoft.Win32.CommonDialog {
  }
  public partial class OpenFileDialog : global::Microsoft.Win32.FileDialog {
  }
  public partial class SaveFileDialog : global::Microsoft.Win32.FileDialog {
  }
}
namespace System.Windows {
  public partial class Application : global::System.Windows.Threading.DispatcherObject {
  }
  public partial struct CornerRadius {
  }
  public partial class FrameworkContentElement : global::System.Windows.ContentElement {
  }
  public partial class FrameworkElement : global::System.Windows.UIElement {
  }
  public partial class FrameworkPropertyMetadata : global::System.Windows.UIPropertyMetadata {
  }
  public enum FrameworkPropertyMetadataOptions { None = 0, AffectsMeasure = 1, AffectsArrange = 2, AffectsParentMeasure = 4, AffectsParentArrange = 8, AffectsRender = 16, Inherits = 32, OverridesInheritanceBehavior = 64, NotDataBindable = 128, BindsTwoWayByDefault = 256, Journal = 1024, SubPropertiesDoNotAffectRender = 2048 }
  public partial class FrameworkTemplate : global::System.Windows.Threading.DispatcherObject {
  }
  public partial struct GridLength {
  }
  public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2, Stretch = 3 }
  public partial class MessageBox {
  }
  public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }
  public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }
  public enum ResizeMode { NoResize = 0, CanMinimize = 1, CanResize = 2, CanResizeWithGrip = 3 }
  public partial class ResourceDictionary {
  }
  public partial class RoutedPropertyChangedEventArgs<T> : global::System.Windows.RoutedEventArgs {
  }
  public delegate void RoutedPropertyChangedEventHandler<T>();
  public partial class StartupEventArgs : global::System.EventArgs {
  }
  public static partial class SystemParameters {
  }
  public partial struct Thickness {
  }
  public enum VerticalAlignment { Top = 0, Center = 1, Bottom = 2, Stretch = 3 }
  public partial class Window : global::System.Windows.Controls.ContentControl {
  }
  public partial class WindowCollection {
  }
  public enum WindowStartupLocation { Manual = 0, CenterScreen = 1, CenterOwner = 2 }
  public enum WindowState { Normal = 0, Minimized = 1, Maximized = 2 }
  public enum WindowStyle { None = 0, SingleBorderWindow = 1, ThreeDBorderWindow = 2, ToolWindow = 3 }
}
namespace System.Windows.Controls {
  public partial class Border : global::System.Windows.Controls.Decorator {
  }
  public partial class Button : global::System.Windows.Controls.Primitives.ButtonBase {
  }
  public partial class Canvas : global::System.Windows.Controls.Panel {
  }
  public partial class CheckBox : global::System.Windows.Controls.Primitives.ToggleButton {
  }
  public partial class ComboBox : global::System.Windows.Controls.Primitives.Selector {
  }
  public partial class ComboBoxItem : global::System.Windows.Controls.ListBoxItem {
  }
  public partial class ContentControl : global::System.Windows.Controls.Control {
  }
  public partial class Control : global::System.Windows.FrameworkElement {
  }
  public partial class ControlTemplate : global::System.Windows.FrameworkTemplate {
  }
  public partial class DataGrid : global::System.Windows.Controls.Primitives.MultiSelector {
  }
  public partial class DataGridRow : global::System.Windows.Controls.Control {
  }
  public partial class Decorator : global::System.Windows.FrameworkElement {
  }
  public partial class DefinitionBase : global::System.Windows.FrameworkContentElement {
  }
  public enum Dock { Left = 0, Top = 1, Right = 2, Bottom = 3 }
  public partial class DockPanel : global::System.Windows.Controls.Panel {
  }
  public partial class Grid : global::System.Windows.Controls.Panel {
  }
  public partial class HeaderedContentControl : global::System.Windows.Controls.ContentControl {
  }
  public partial class HeaderedItemsControl : global::System.Windows.Controls.ItemsControl {
  }
  public partial class Image : global::System.Windows.FrameworkElement {
  }
  public partial class InkCanvas : global::System.Windows.FrameworkElement {
  }
  public enum InkCanvasEditingMode { None = 0, Ink = 1, GestureOnly = 2, InkAndGesture = 3, Select = 4, EraseByPoint = 5, EraseByStroke = 6 }
  public partial class ItemCollection : global::System.Windows.Data.CollectionView {
  }
  public partial class ItemsControl : global::System.Windows.Controls.Control {
  }
  public partial class Label : global::System.Windows.Controls.ContentControl {
  }
  public partial class ListBox : global::System.Windows.Controls.Primitives.Selector {
  }
  public partial class ListBoxItem : global::System.Windows.Controls.ContentControl {
  }
  public partial class MediaElement : global::System.Windows.FrameworkElement {
  }
  public partial class MenuItem : global::System.Windows.Controls.HeaderedItemsControl {
  }
  public partial class Panel : global::System.Windows.FrameworkElement {
  }
  public partial class PasswordBox : global::System.Windows.Controls.Control {
  }
  public partial class ProgressBar : global::System.Windows.Controls.Primitives.RangeBase {
  }
  public partial class RadioButton : global::System.Windows.Controls.Primitives.ToggleButton {
  }
  public partial class RowDefinition : global::System.Windows.Controls.DefinitionBase {
  }
  public partial class RowDefinitionCollection {
  }
  public partial class ScrollChangedEventArgs : global::System.Windows.RoutedEventArgs {
  }
  public delegate void ScrollChangedEventHandler();
  public partial class ScrollViewer : global::System.Windows.Controls.ContentControl {
  }
  public partial class SelectionChangedEventArgs : global::System.Windows.RoutedEventArgs {
  }
  public delegate void SelectionChangedEventHandler();
  public partial class Slider : global::System.Windows.Controls.Primitives.RangeBase {
  }
  public partial class StackPanel : global::System.Windows.Controls.Panel {
  }
  public partial class TabControl : global::System.Windows.Controls.Primitives.Selector {
  }
  public partial class TabItem : global::System.Windows.Controls.HeaderedContentControl {
  }
  public partial class TextBlock : global::System.Windows.FrameworkElement {
  }
  public partial class TextBox : global::System.Windows.Controls.Primitives.TextBoxBase {
  }
  public partial class TextChangedEventArgs : global::System.Windows.RoutedEventArgs {
  }
  public delegate void TextChangedEventHandler();
  public partial class UIElementCollection {
  }
  public partial class UserControl : global::System.Windows.Controls.ContentControl {
  }
  public partial class WebBrowser : global::System.Windows.Interop.ActiveXHost {
  }
}
namespace System.Windows.Controls.Primitives {
  public partial class ButtonBase : global::System.Windows.Controls.ContentControl {
  }
  public partial class MultiSelector : global::System.Windows.Controls.Primitives.Selector {
  }
  public partial class Popup : global::System.Windows.FrameworkElement {
  }
  public partial class RangeBase : global::System.Windows.Controls.Control {
  }
  public partial class Selector : global::System.Windows.Controls.ItemsControl {
  }
  public partial class TextBoxBase : global::System.Windows.Controls.Control {
  }
  public partial class ToggleButton : global::System.Windows.Controls.Primitives.ButtonBase {
  }
  public partial class UniformGrid : global::System.Windows.Controls.Panel {
  }
}
namespace System.Windows.Data {
  public partial class CollectionView : global::System.Windows.Threading.DispatcherObject {
  }
  public interface IValueConverter {
    global::System.Object Convert(global::System.Object value, global::System.Type targetType, global::System.Object parameter, global::System.Globalization.CultureInfo culture);
    global::System.Object ConvertBack(global::System.Object value, global::System.Type targetType, global::System.Object parameter, global::System.Globalization.CultureInfo culture);
  }
  public partial class ValueConversionAttribute : global::System.Attribute {
  }
}
namespace System.Windows.Documents {
  public partial class Hyperlink : global::System.Windows.Documents.Span {
  }
  public partial class Inline : global::System.Windows.Documents.TextElement {
  }
  public partial class Span : global::System.Windows.Documents.Inline {
  }
  public partial class TextElement : global::System.Windows.FrameworkContentElement {
  }
}
namespace System.Windows.Interop {
  public partial class ActiveXHost : global::System.Windows.Interop.HwndHost {
  }
  public partial class HwndHost : global::System.Windows.FrameworkElement {
  }
  public partial class WindowInteropHelper {
  }
}
namespace System.Windows.Markup {
  public interface IStyleConnector {
    void Connect(int connectionId, global::System.Object target);
  }
}
namespace System.Windows.Media.Animation {
  public partial class Storyboard : global::System.Windows.Media.Animation.ParallelTimeline {
  }
}
namespace System.Windows.Navigation {
  public delegate void LoadCompletedEventHandler();
  public partial class NavigatingCancelEventArgs : global::System.ComponentModel.CancelEventArgs {
  }
  public delegate void NavigatingCancelEventHandler();
  public partial class NavigationEventArgs : global::System.EventArgs {
  }
}
namespace System.Windows.Resources {
  public partial class StreamResourceInfo {
  }
}
namespace System.Windows.Shapes {
  public partial class Ellipse : global::System.Windows.Shapes.Shape {
  }
  public partial class Rectangle : global::System.Windows.Shapes.Shape {
  }
  public partial class Shape : global::System.Windows.FrameworkElement {
  }
}
namespace System.Windows.Shell {
  public partial class TaskbarItemInfo : global::System.Windows.Freezable {
    protected override global::System.Windows.Freezable CreateInstanceCore() { return null; }
  }
  public enum TaskbarItemProgressState { None = 0, Indeterminate = 1, Normal = 2, Error = 3, Paused = 4 }
}
