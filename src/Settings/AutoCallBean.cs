/*
 * Holds one customer's id, name and phone number for an auto-call list.
 */
using System;

namespace EvsaNia.Settings
{
    public class AutoCallBean
    {
        public int customer_id { get; set; }
        public String phone { get; set; }
        public String customer_name { get; set; }
    }
}
