// Stand-in for the Stores namespace that src/ShopManager.cs imports but uses nothing from; a namespace needs one type.
namespace Stores
{
    internal static class Placeholder
    {
    }
}
