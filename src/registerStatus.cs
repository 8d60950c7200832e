/*
 * Pairs a registration result code with its account id, both set by the constructor.
 */
namespace EvsaNia
{
    class registerStatus
    {
        public int resultCode { get; set; }
        public int acc_id { get; set; }
        public registerStatus(int _resultCode, int _acc_id)
        {
            resultCode = _resultCode;
            acc_id = _acc_id;
        }
    }
}
