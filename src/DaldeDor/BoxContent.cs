/*
 * Holds a box's contents (a box value, a bp count and cookie counts by id) and converts them to
 * and from LitJson data under the keys "box", "bp" and "tz".
 */
using MMONetworkFrame;
using LitJson;
using System.Collections.Generic;

namespace DaldeDor {
	public class BoxContent : JsonableData {
		public int box = 0;
		public int bp = 0;
		public Dictionary<int, int> cookies = new Dictionary<int, int>();

		public BoxContent() {			
		}

		/// <summary>
		/// The cookie map is written as one flat "tz" array of id, count pairs, so {5:2, 7:1}
		/// becomes [5,2,7,1].
		/// </summary>
		public JsonData ToJsonData() {
			JsonData json = new JsonData ();
			json ["box"] = box;
			json ["bp"] = bp;
			json ["tz"] = new JsonData ();
			json ["tz"].SetJsonType (JsonType.Array);
			foreach (KeyValuePair<int,int> pair in cookies) {
				json ["tz"].Add (pair.Key);
				json ["tz"].Add (pair.Value);
			}
			return json;
		}
		/// <summary>
		/// Reads "tz" two entries per pass and adds them to any cookies already held rather than
		/// replacing them.
		/// </summary>
		public void FromJsonData(JsonData json) {
			box = (int)json ["box"];
			bp = (int)json ["bp"];
			for (int i = 0; i < json ["tz"].Count; i++) {
				int tzId = (int)json ["tz"] [i];
				i += 1;
				int tzCnt = (int)json ["tz"] [i];
				cookies.Add (tzId, tzCnt);
			}
		}

		public void AddCookie(int id, int cnt) {
			if (!cookies.ContainsKey (id)) {
				cookies.Add (id, 0);
			}
			cookies [id] += cnt;
		}
	}
}
