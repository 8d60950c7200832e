/*
 * Builds request addresses for the conference, group-message, call, recording and
 * instant-messaging endpoints by joining a caller-supplied server base with fixed path text. No
 * method adds or checks a separator, so each base must already end the way the appended text
 * expects, usually with a slash. Null arguments join as empty text under C# string concatenation.
 * The per-conference and per-member addresses are built on getConferenceServerHostUrl, so they all
 * share its "conference/" prefix.
 */
namespace EvsaNia.Http
{
    class HttpConferenceConstants
    {
        public static string getConferenceProvisionUrl(string cylanex_server, bool hasVideo)
        {
            // The flag becomes the digit 1 or 0; for example, base "B/" with video gives
            // "B/conference/?src=pbx&fac=1&video=1".
            return cylanex_server + "conference/?src=pbx&fac=1&video=" + (hasVideo ? 1 : 0);
        }

        public static string getConferenceUrl(string server)
        {
            return server + "Conference";
        }

        public static string sendMsgToGroupUrl(string server)
        {
            return server + "ConferenceMessage";
        }

        public static string updateConferenceUrl(string server)
        {
            return server + "UpdateConference";
        }

        public static string deleteConferenceUrl(string server)
        {
            return server + "DeleteConference";
        }

        public static string addConferenceMemberUrl(string server)
        {
            return server + "ConferenceMember";
        }

        public static string deleteConferenceMemberUrl(string server)
        {
            return server + "DeleteConferenceMember";
        }

        public static string updateConferenceMemberUrl(string server)
        {
            return server + "UpdateConferenceMember";
        }

        public static string getConferenceServerHostUrl(string cylanex_server)
        {
            return cylanex_server + "conference/";
        }

        public static string getServerConferenceUrl(string cylanex_server, string conf_name)
        {
            return HttpConferenceConstants.getConferenceServerHostUrl(cylanex_server) + conf_name + "/";
        }

        public static string getServerConferenceMemberUrl(string cylanex_server, string conf_name, string target_number)
        {
            // Each segment ends with a slash; for example, conference "c1" and target "200" give
            // base + "conference/c1/member/200/".
            return HttpConferenceConstants.getConferenceServerHostUrl(cylanex_server) + conf_name + "/member/" + target_number + "/";

        }
        public static string getMakeCallWithAllPhoneUrl(string server, string from, string to)
        {
            // The numbers are inserted as given; for example, from "100" to "200" gives base +
            // "makecall/100/to/200/".
            return server + "makecall/" +from+"/to/"+ to+"/";
        }

        public static string crmCallRecordings(string server)
        {
            return server + "crmCallRecordings";
        }

        public static string sendMessageUrlByWebSocket(string server)
        {
            return server + "v1.4/instant/messaging";
        }
    }
}
