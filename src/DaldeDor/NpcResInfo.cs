/*
 * NPC art resources. For records whose res_type equals a given literal, Init resolves res_mini
 * into a PetInfo, so the NPC can use that pet's data.
 */
using System;
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class NpcResInfo : StaticInfo
    {
        public string res_whole;  //全身象
        public string res_half;  //半身象
        public string res_mini;  //小图
        public string res_type;  //资源类型      精灵，图片
        public PetInfo resPetInfo;

        public NpcResInfo() {

        }

        public override void Init() {
            base.Init();
            if (res_type == "精灵") {
                resPetInfo = GetPetInfoFromRes(res_mini);
            }
        }

        public static NpcResInfo GetInfo(int infoId) {
            return InfoMgr<NpcResInfo>.GetInfo(infoId);
        }

        public static bool ReloadInfoMgr() {
            return InfoMgr<NpcResInfo>.Reload();
        }

        /// <summary>
        /// res_mini is "&lt;pet&gt;_&lt;branch&gt;" or "&lt;pet&gt;": "25_1" gives pet 25 branch 1,
        /// and "25" gives branch 0. Non-numeric parts throw FormatException.
        /// </summary>
        public static PetInfo GetPetInfoFromRes(string res_mini) {
            string[] sPool = res_mini.Split(new char[] { '_' });
            int petId = Convert.ToInt32(sPool[0]);
            int petIdEx = 0;
            if (sPool.Length > 1) {
                petIdEx = Convert.ToInt32(sPool[1]);
            }
            return PetInfo.GetInfo(petId, petIdEx);
        }
    };
}
