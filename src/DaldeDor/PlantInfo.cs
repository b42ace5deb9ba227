/*
 * Plant records keyed by seed. GetBerryList copies every loaded PlantInfo into a new list;
 * although it is an instance method, the result does not depend on the instance.
 */
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
	public class PlantInfo : StaticInfo {

        public int[] t = new int[4] { 0, 0, 0, 0 };
        public int[] c = new int[2] { 0, 0 };
        public int[] foster = new int[3] { 0, 0, 0 };

		public PlantInfo() {
		}

        public static PlantInfo GetInfo(int seed)
        {
            return InfoMgr<PlantInfo>.GetInfo(seed);
        }

        public List<PlantInfo> GetBerryList()
        {
            return new List<PlantInfo>(InfoMgr<PlantInfo>.table.Values);
        }

	};
}
