/*
 * Turns a comma-separated string of user IDs into a list of display names for a conference message
 * binding. Each ID is looked up among the current user's company contacts through ContactsDAO, and
 * an ID with no matching contact is shown as the raw ID. The names are joined with the ideographic
 * comma '、', and a null value yields an empty string.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Collections.Generic;
using EvsaNia.Contacts;

namespace EvsaNia.Converts
{
    [ValueConversion(typeof(int), typeof(System.Windows.Visibility))]
    public class ConferenceMessageUserIdToNameConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
            List<string> userIds = value.ToString().Split(',').ToList<string>();
            // When the split gives at least two pieces, the last one is dropped, so "7,9," splits
            // into 7, 9 and an empty tail, and becomes 7 and 9.
            if (userIds != null && userIds.Count > 1)
            {
                userIds.RemoveAt(userIds.Count - 1);
            }
            System.Text.StringBuilder names = new System.Text.StringBuilder();
            if (userIds != null && userIds.Count > 0)
            {
                CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), userIds[0]);
                names.Append((user == null) ? userIds[0] : user.display_name);
                for (int i = 1; i < userIds.Count; ++i)
                {
                    names.Append("、");
                    CompanyUser user2 = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), userIds[i]);
                    names.Append((user2 == null) ? userIds[i] : user2.display_name);
                }
            }
            return names.ToString();

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
