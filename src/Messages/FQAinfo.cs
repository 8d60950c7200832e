/*
 * Data holder for one question-and-answer entry, with its ids, texts and timestamps kept as
 * strings.
 */
namespace EvsaNia.Messages
{
    public class FQAinfo
    {
        public int id { get; set; }

        public int org_id { get; set; }

        public string question { get; set; }

        public string answer { get; set; }

        public string create_time { get; set; }

        public string update_time { get; set; }
    }
}
