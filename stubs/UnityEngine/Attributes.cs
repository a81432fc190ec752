// Stand-in for the UnityEngine.Rendering and UnityEngine.Serialization namespaces: src names them in using directives but uses none of their types.
namespace UnityEngine.Rendering
{
	static class NamespaceAnchor { }
}

namespace UnityEngine.Serialization
{
	static class NamespaceAnchor { }
}
