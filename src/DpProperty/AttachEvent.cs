/*
 * Declares the bubbling ClearItem routed event, which AttachProperty raises on a ComboBox after
 * removing an item. The Add and Remove helpers let XAML attach handlers, and they silently skip
 * targets that are not UIElements.
 */
using System.Windows;

namespace EvsaNia.DpProperty
{
    public class AttachEvent
    {
        /// <summary>
        /// Bubble routing lets a parent of the ComboBox handle the event as well.
        /// </summary>
        public static readonly RoutedEvent ClearItemEvent = EventManager.RegisterRoutedEvent("ClearItem", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AttachEvent));

        public static void AddClearItemHandler(DependencyObject element, RoutedEventHandler handler)
        {
            UIElement ui = element as UIElement;
            if (ui != null)
            {
                ui.AddHandler(ClearItemEvent, handler);
            }
        }

        public static void RemoveClearItemHandler(DependencyObject element, RoutedEventHandler handler)
        {
            UIElement ui = element as UIElement;
            if (ui != null)
            {
                ui.RemoveHandler(ClearItemEvent, handler);
            }
        }
    }
}
