/*
 * One codec name with its priority, both kept as text.
 */
namespace EvsaNia.User
{
    class SipCodec
    {
        public string codec { get; set; }
        public string priority { get; set; }
    }
}
