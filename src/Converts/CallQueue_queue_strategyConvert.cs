/*
 * Maps a queue strategy name to a fixed integer code from 0 to 7, in the same order as the
 * numbered resource keys used by CallQueue_queue_strategyStatusConvert. The conversion is one-way,
 * and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EvsaNia.Converts
{
    [ValueConversion(typeof(string), typeof(int))]
    public class CallQueue_queue_strategyConvert : IValueConverter
    {
        /// <summary>
        /// The codes are per-instance fields, and their values must stay in step with the key
        /// numbers in the status converter. For example, longest-idle-agent is 1 both here and in
        /// the resource key ending in 1.
        /// </summary>
        int RING_ALL = 0;
        int LONGEST_AGENT = 1;
        int ROUND_ROBIN = 2;
        int TOP_DOWN = 3;
        int AGENT_WITH_LEAST_TALL_TIME = 4;
        int AGENT_WITH_FEWEST_CALLS = 5;
        int SQEUENTIALLY_BY_AGENT_ORDER = 6;
        int RANDOM = 7;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                switch (value.ToString())
                {
                    case "ring-all":
                        return RING_ALL;

                    case "longest-idle-agent":
                        return LONGEST_AGENT;

                    case "round-robin":
                        return ROUND_ROBIN;

                    case "top-down":
                        return TOP_DOWN;

                    case "agent-with-least-talk-time":
                        return AGENT_WITH_LEAST_TALL_TIME;

                    case "agent-with-fewest-calls":
                        return AGENT_WITH_FEWEST_CALLS;

                    case "sequentially-by-agent-order":
                        return SQEUENTIALLY_BY_AGENT_ORDER;

                    case "random":
                        return RANDOM;
                }


            }
            catch (Exception) { }

            // An unknown name, or a null value whose ToString throws, gives -1, which is outside
            // the 0 to 7 range.
            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
