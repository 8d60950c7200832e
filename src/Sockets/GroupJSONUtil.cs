using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace EvsaNia.Sockets
{
    class GroupJSONUtil
    {
        public static readonly String GROUP_NAME = "name";
        public static readonly String GROUP_TODP = "todo";
        public static readonly String GROUP_ADD = "+";
        public static readonly String GROUP_DELETE = "-";

        public static String createAddGroupJSON(String group_name, List<String> contactsList)
        {
            try
            {
                JObject owner = new JObject();

                if (!String.IsNullOrEmpty(group_name))
                {
                    owner.Add(GROUP_NAME, group_name);
                }

                if (contactsList != null && contactsList.Count > 0)
                {
                    JArray array = new JArray();
                    for (int i = 0; i < contactsList.Count; i++)
                    {
                        String number = "+" + contactsList[i];
                        array.Add(number);
                    }
                    owner.Add(GROUP_TODP, array);
                }


                return owner.ToString();
            }
            catch (Exception e)
            {
            }

            return null;
        }

        public static String createUpdateGroupNameJSON(String group_name)
        {
            try
            {
                JObject owner = new JObject();

                if (!String.IsNullOrEmpty(group_name))
                {
                    owner.Add(GROUP_NAME, group_name);
                }

                return owner.ToString();
            }
            catch (Exception e)
            {
            }

            return null;
        }

        public static String createActionMemberJSON(String action, List<String> selectedContacts)
        {
            try
            {
                JObject owner = new JObject();

                if (selectedContacts != null && selectedContacts.Count > 0)
                {
                    JArray array = new JArray();
                    for (int i = 0; i < selectedContacts.Count; i++)
                    {
                        String number = action + selectedContacts[i];
                        array.Add(number);
                    }
                    owner.Add(GROUP_TODP, array);
                }


                return owner.ToString();
            }
            catch (Exception e)
            {
            }

            return null;
        }
    }
}
