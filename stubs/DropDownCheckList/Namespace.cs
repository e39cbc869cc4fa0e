// Stand-in for the namespace DropDownCheckList, which a page imports without using it.
namespace DropDownCheckList
{
    internal static class NamespaceMarker { }
}
