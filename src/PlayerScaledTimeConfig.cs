/*
 * Calendar speed settings, scaled by online player count, stored as JSON.
 */
namespace PlayerScaledTime
{
    public class PlayerScaledTimeConfig
    {
        /// <summary>
        /// Zero or negative values fix speed at MaxSpeed.
        /// </summary>
        public int NumDesiredPlayers { get; set; } = 5;
        public float MaxSpeed { get; set; } = 0.5f;
    }
}
