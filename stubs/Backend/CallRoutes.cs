using System.Text.Json.Nodes;

namespace Backend;

public static class CallRoutes
{
    public static void Add(RestServer rest, Store store)
    {
    }
}
