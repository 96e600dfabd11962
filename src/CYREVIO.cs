// RALSAVO_BasicShadow, RALSAVO_ArmoredGiantShadow and RALSAVO_BowlerShadow name the namespace
// CYREVIO in a using, but use none of its types. A namespace exists only while it holds a type, so
// this marker alone makes it exist.
namespace CYREVIO
{
	internal static class NamespaceMarker
	{
	}
}
