/*
 * Holds an empty call center API class with a parameterless constructor.
 */
namespace EvsaNia.CallCenter
{
    class CallCenterAPI
    {

        public CallCenterAPI()
        {
        }


    }
}
