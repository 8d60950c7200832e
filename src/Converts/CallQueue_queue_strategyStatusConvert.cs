/*
 * Turns a queue strategy name into its localized display text, looked up in the application
 * resources by a key ending in the strategy's number from 0 to 7. That numbering matches the codes
 * returned by CallQueue_queue_strategyConvert, so both converters treat each index as the same
 * strategy. Only exact, case-sensitive names match.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvsaNia.Converts
{
    [ValueConversion(typeof(string), typeof(string))]
    public class CallQueue_queue_strategyStatusConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // TryFindResource returns null rather than throwing when a key is absent, and the
                // as cast also gives null for a non-string resource, so any case here can return
                // null.
                switch (value.ToString())
                {
                    case "ring-all":
                        return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy0") as string;

                    case "longest-idle-agent":
                        return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy1") as string;

                    case "round-robin":
                        return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy2") as string;

                    case "top-down":
                        return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy3") as string;

                    case "agent-with-least-talk-time":
                        return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy4") as string;

                    case "agent-with-fewest-calls":
                        return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy5") as string;

                    case "sequentially-by-agent-order":
                        return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy6") as string;

                    case "random":
                        return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy7") as string;
                }


            }
            catch (Exception) { }

            // Unlike the integer converter, which gives -1, this converter falls back to the
            // ring-all label (key suffix 0) for an unknown name or a null value.
            return Application.Current.TryFindResource("CallCenterProject_CallQueue_queue_strategy0") as string;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
