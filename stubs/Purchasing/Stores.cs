// Stand-in placeholder for the store plugin's namespace Stores: NextDayInfoLayer.cs has `using Stores;` but uses nothing from it; a namespace is only visible to another assembly through a type in it.
namespace Stores
{
    internal static class NamespacePlaceholder
    {
    }
}
