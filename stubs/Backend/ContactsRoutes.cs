using System.Text.Json.Nodes;

namespace Backend;

public static class ContactsRoutes
{
    public static void Add(RestServer rest, Store store)
    {
    }
}
