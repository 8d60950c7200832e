using System.Text.Json.Nodes;

namespace Backend;

public static class SettingsRoutes
{
    public static void Add(RestServer rest, Store store)
    {
    }
}
