// Stands in for the SimpleJSON library's array node: a list of JSONNode, counted and walked with foreach.
using System.Collections;
using System.Collections.Generic;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		List<JSONNode> items = new List<JSONNode>();

		public int Count
		{
			get { return items.Count; }
		}

		public override JSONNode this[int inindex]
		{
			get {
				if (inindex < 0 || inindex >= items.Count) {
					return Missing;
				}
				return items[inindex];
			}
			set {
				JSONNode item = value is null ? Missing : value;
				if (inindex >= 0 && inindex < items.Count) {
					items[inindex] = item;
				} else {
					// past the end: appended, like an add
					items.Add(item);
				}
			}
		}

		internal void Add(JSONNode initem)
		{
			items.Add(initem);
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
