using System.Text.Json.Nodes;

namespace Backend;

public static class MeetingRoutes
{
    public static void Add(RestServer rest, Store store)
    {
    }
}
