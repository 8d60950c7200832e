using System.Web.Util;
using Xunit;

// The tests share one database file and one backend stand-in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace EvsaNia.Tests
{
    internal static class MonoConfig
    {
        // Under Mono, System.Web's first URL encoding looks up its encoder in the web configuration,
        // which replaces the configuration system: the appSettings of App.config then read as null.
        // Giving it the encoder beforehand keeps the tests' settings.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            HttpEncoder.Current = new HttpEncoder();
        }
    }
}
