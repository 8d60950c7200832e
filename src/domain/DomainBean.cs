/*
 * Holds one domain's identifiers and server base addresses as strings. DomainUtils fills it from
 * JSON replies, and DomainDAO saves it to and loads it from SQLite.
 */
using EvsaNia.Http;
using Newtonsoft.Json.Linq;

namespace EvsaNia.domain
{
    public class DomainBean
    {
        public string domain_id { get; set; }
        public string org_name { get; set; }
        public string name { get; set; }
        public string web { get; set; }
        public string restapi { get; set; }
        public string php_restapi { get; set; }
        public string download { get; set; }
        public string cylanex_id { get; set; }
        public string new_php_restapi { get; set; }
        public string uim { get; set; }
    }
}
