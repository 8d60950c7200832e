using System.Text.Json.Nodes;

namespace Backend;

public static class ConferenceRoutes
{
    public static void Add(RestServer rest, Store store)
    {
    }
}
