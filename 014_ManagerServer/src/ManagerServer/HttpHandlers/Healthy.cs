/*
 * Handler with no overridden members, so it relies entirely on HttpHandler's base behaviour.
 */
using HttpFramework;

namespace ManagerServer.HttpHandlers
{
    public sealed class Healthy : HttpHandler
    {
    }
}
