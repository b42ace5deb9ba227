namespace DaldeDor
{
    public class FightSkill
    {
        /// <summary>
        /// The weather buffs are the ids weather_overcast to weather_clear; FightProxy.GetWeather
        /// maps them to weather 1 to 8, the entries of UIFight.weatherNames. The first id is
        /// chosen: the one after the stat-stage buffs (BuffInfo.ENUM_BUFF.BUFF_sp).
        /// </summary>
        public enum EffectType
        {
            weather_overcast = 7,
            weather_clear = 14,
        }
    }
}
