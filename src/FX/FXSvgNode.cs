using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace lanritor
{
	// Base of every parsed SVG element: id, attributes by local name, children in document order.
	public class FXSvgNode
	{
		public string nodeID = "";
		public List<FXSvgNode> children = new List<FXSvgNode>();
		Dictionary<string, string> _attributes = new Dictionary<string, string>();

		// Reads the element's attributes: "prefix:name" and "name" for namespaced ones (a bare attribute
		// wins the plain name, e.g. the project's type over sodipodi:type).
		internal void setAttributes(XElement e)
		{
			foreach (XAttribute a in e.Attributes())
			{
				if (a.IsNamespaceDeclaration) continue;
				string name = a.Name.LocalName;
				if (a.Name.Namespace == XNamespace.None) { _attributes[name] = a.Value; continue; }
				string prefix = e.GetPrefixOfNamespace(a.Name.Namespace);
				// A namespace with no prefix in scope gives the key ":name".
				_attributes[prefix + ":" + name] = a.Value;
				// Of two namespaced attributes with the same local name, the later one takes the
				// plain name.
				if (e.Attribute(name) == null) _attributes[name] = a.Value;
			}
			nodeID = attributeValue("id") ?? "";
		}

		// Sets up geometry from the element with its accumulated transform m (a,b,c,d,e,f).
		internal virtual void load(XElement e, float[] m, FXSvgParser parser)
		{
		}

		public string attributeValue(string name)
		{
			string v;
			return _attributes.TryGetValue(name, out v) ? v : null;
		}

		public float floatAttributeValue(string name, float def)
		{
			// Throws FormatException on text that is not a plain number, e.g. "12px".
			return FXSvgParser.number(attributeValue(name), def);
		}

		public bool hasAttribute(string name)
		{
			return _attributes.ContainsKey(name);
		}

		public bool hasAttribute(string name, string value)
		{
			// Ordinal, so case matters; an absent attribute matches only a null value.
			return string.Equals(attributeValue(name), value, StringComparison.Ordinal);
		}

		// "selector:argument" -> selector (null when absent).
		public string selectorValue(string name)
		{
			string v = attributeValue(name);
			int i = v == null ? -1 : v.IndexOf(':');
			// Split at the first colon: "open:a:b" gives "open" and "a:b"; "open:" gives "open"
			// and "".
			return i < 0 ? v : v.Substring(0, i);
		}

		// "selector:argument" -> argument (null when there is none).
		public string selectorArgumentValue(string name)
		{
			string v = attributeValue(name);
			int i = v == null ? -1 : v.IndexOf(':');
			return i < 0 ? null : v.Substring(i + 1);
		}

		// "x,y" (or "x y") as written, Zero when absent or unreadable.
		public Vector2 pointValue(string name)
		{
			List<float> p = FXSvgParser.numbers(attributeValue(name));
			// Numbers past the second are ignored.
			return p.Count < 2 ? Vector2.Zero : new Vector2(p[0], p[1]);
		}

		// The child with this id (the levels' groups are all top-level), null when there is none.
		public FXSvgNode childById(string id)
		{
			foreach (FXSvgNode child in children)
			{
				if (child.nodeID == id) return child;
			}
			return null;
		}
	}
}
