/*
 * Per-NPC dialogue lines held in five indexed slots; GetWords returns one slot by index.
 */
using System;
using LitJson;

namespace DaldeDor
{
    public class NpcWords : StaticInfo
    {
//０，开始对话
//１，对战时对话
//２，胜利时对话
//３，平局时对话
//４，失败时对话
        public string[] words = new string[5];  //说话内容

        public NpcWords() {

        }

        public static NpcWords GetInfo(int npcId) {
            return InfoMgr<NpcWords>.GetInfo(npcId);
        }

        /// <summary>
        /// An unknown NPC is logged and yields an empty string; an idx outside 0 to 4 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string GetWords(int npcId, int idx) {
            NpcWords info = GetInfo(npcId);
            if (info == null) {
                Console.WriteLine("Cannot get npcwords {0}", npcId);
                return string.Empty;
            }
            return info.words[idx];
        }
        public static bool ReloadInfoMgr() {
            return InfoMgr<NpcWords>.Reload();
        }
    };
}
