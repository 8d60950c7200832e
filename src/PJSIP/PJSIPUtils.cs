/*
 * Declares an empty class with only a parameterless constructor.
 */
using EvsaNia.Utils;
using System.Windows;
using System.Runtime.Serialization.Json;
using System.Management;

namespace EvsaNia.PJSIP
{
    class PJSIPUtils
    {
        public PJSIPUtils()
        {
        }
    }
}
