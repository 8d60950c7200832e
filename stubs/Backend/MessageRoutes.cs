using System.Text.Json.Nodes;

namespace Backend;

public static class MessageRoutes
{
    public static void Add(RestServer rest, Store store)
    {
    }
}
