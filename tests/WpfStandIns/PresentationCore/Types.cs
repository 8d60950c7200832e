// Generated type-only stand-ins: the WPF types the app and the tests name, with their base types, no behaviour.
#pragma warning disable
namespace System.Windows {
  public static partial class Clipboard {
  }
  public partial class ContentElement : global::System.Windows.DependencyObject {
  }
  public static partial class DataFormats {
  }
  public enum DragDropEffects { None = 0, Copy = 1, Move = 2, Link = 4, Scroll = -2147483648, All = -2147483645 }
  public partial class DragEventArgs : global::System.Windows.RoutedEventArgs {
  }
  public delegate void DragEventHandler();
  public partial struct Duration {
  }
  public static partial class EventManager {
  }
  public interface IDataObject {
  }
  public interface IInputElement {
  }
  public partial class PresentationSource : global::System.Windows.Threading.DispatcherObject {
  }
  public partial class RoutedEvent {
  }
  public partial class RoutedEventArgs : global::System.EventArgs {
  }
  public delegate void RoutedEventHandler();
  public enum RoutingStrategy { Tunnel = 0, Bubble = 1, Direct = 2 }
  public partial class UIElement : global::System.Windows.Media.Visual {
  }
  public partial class UIPropertyMetadata : global::System.Windows.PropertyMetadata {
  }
  public enum Visibility { Visible = 0, Hidden = 1, Collapsed = 2 }
}
namespace System.Windows.Ink {
  public partial class DrawingAttributes {
  }
  public partial class RectangleStylusShape : global::System.Windows.Ink.StylusShape {
  }
  public partial class Stroke {
  }
  public partial class StrokeCollection : global::System.Collections.ObjectModel.Collection<global::System.Windows.Ink.Stroke> {
  }
  public partial class StylusShape {
  }
  public enum StylusTip { Rectangle = 0, Ellipse = 1 }
}
namespace System.Windows.Input {
  public partial class CommandBinding {
  }
  public partial class CommandBindingCollection {
  }
  public partial class Cursor {
  }
  public static partial class Cursors {
  }
  public partial class ExecutedRoutedEventArgs : global::System.Windows.RoutedEventArgs {
  }
  public delegate void ExecutedRoutedEventHandler();
  public partial class InputDevice : global::System.Windows.Threading.DispatcherObject {
  }
  public partial class InputEventArgs : global::System.Windows.RoutedEventArgs {
  }
  public static partial class Keyboard {
  }
  public partial class KeyboardDevice : global::System.Windows.Input.InputDevice {
  }
  public partial class KeyboardEventArgs : global::System.Windows.Input.InputEventArgs {
  }
  public partial class KeyEventArgs : global::System.Windows.Input.KeyboardEventArgs {
  }
  public delegate void KeyEventHandler();
  public partial class MouseButtonEventArgs : global::System.Windows.Input.MouseEventArgs {
  }
  public delegate void MouseButtonEventHandler();
  public enum MouseButtonState { Released = 0, Pressed = 1 }
  public partial class MouseEventArgs : global::System.Windows.Input.InputEventArgs {
  }
  public delegate void MouseEventHandler();
  public partial class MouseWheelEventArgs : global::System.Windows.Input.MouseEventArgs {
  }
  public delegate void MouseWheelEventHandler();
  public partial class RoutedCommand {
  }
  public partial class RoutedUICommand : global::System.Windows.Input.RoutedCommand {
  }
  public partial struct StylusPoint {
  }
  public partial class StylusPointCollection : global::System.Collections.ObjectModel.Collection<global::System.Windows.Input.StylusPoint> {
  }
  public partial class TextCompositionEventArgs : global::System.Windows.Input.InputEventArgs {
  }
  public delegate void TextCompositionEventHandler();
}
namespace System.Windows.Interop {
  public partial class HwndSource : global::System.Windows.PresentationSource {
  }
  public delegate void HwndSourceHook();
}
namespace System.Windows.Media.Animation {
  public partial class Animatable : global::System.Windows.Freezable {
    protected override global::System.Windows.Freezable CreateInstanceCore() { return null; }
  }
  public partial class ParallelTimeline : global::System.Windows.Media.Animation.TimelineGroup {
  }
  public partial class Timeline : global::System.Windows.Media.Animation.Animatable {
  }
  public partial class TimelineGroup : global::System.Windows.Media.Animation.Timeline {
  }
}
namespace System.Windows.Media {
  public partial class Brush : global::System.Windows.Media.Animation.Animatable {
  }
  public partial class Brushes {
  }
  public partial struct Color {
  }
  public partial class Colors {
  }
  public partial class CompositionTarget : global::System.Windows.Threading.DispatcherObject {
  }
  public partial class GeneralTransform : global::System.Windows.Media.Animation.Animatable {
  }
  public partial class ImageBrush : global::System.Windows.Media.TileBrush {
  }
  public partial class ImageSource : global::System.Windows.Media.Animation.Animatable {
  }
  public partial class MediaPlayer : global::System.Windows.Media.Animation.Animatable {
  }
  public partial struct PixelFormat {
  }
  public static partial class PixelFormats {
  }
  public partial class RotateTransform : global::System.Windows.Media.Transform {
  }
  public partial class ScaleTransform : global::System.Windows.Media.Transform {
  }
  public partial class SolidColorBrush : global::System.Windows.Media.Brush {
  }
  public enum Stretch { None = 0, Fill = 1, Uniform = 2, UniformToFill = 3 }
  public partial class TileBrush : global::System.Windows.Media.Brush {
  }
  public partial class Transform : global::System.Windows.Media.GeneralTransform {
  }
  public partial class TransformGroup : global::System.Windows.Media.Transform {
  }
  public partial class TranslateTransform : global::System.Windows.Media.Transform {
  }
  public partial class Visual : global::System.Windows.DependencyObject {
  }
  public static partial class VisualTreeHelper {
  }
}
namespace System.Windows.Media.Imaging {
  public enum BitmapCacheOption { Default = 0, OnDemand = 0, OnLoad = 1, None = 2 }
  public partial class BitmapEncoder : global::System.Windows.Threading.DispatcherObject {
  }
  public partial class BitmapFrame : global::System.Windows.Media.Imaging.BitmapSource {
  }
  public partial class BitmapImage : global::System.Windows.Media.Imaging.BitmapSource {
  }
  public partial class BitmapSource : global::System.Windows.Media.ImageSource {
  }
  public partial class CroppedBitmap : global::System.Windows.Media.Imaging.BitmapSource {
  }
  public partial class JpegBitmapEncoder : global::System.Windows.Media.Imaging.BitmapEncoder {
  }
  public partial class PngBitmapEncoder : global::System.Windows.Media.Imaging.BitmapEncoder {
  }
  public partial class RenderTargetBitmap : global::System.Windows.Media.Imaging.BitmapSource {
  }
  public partial class TransformedBitmap : global::System.Windows.Media.Imaging.BitmapSource {
  }
}
namespace System.Windows.Resources {
  public partial class AssemblyAssociatedContentFileAttribute : global::System.Attribute {
    public AssemblyAssociatedContentFileAttribute(string relativeContentFilePath) { }
  }
}
