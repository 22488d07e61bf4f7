/// <summary>
/// Constant leaderboard ids for high score, total kills and maximum wind speed, used when
/// submitting or showing leaderboards.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_high_score = "LEADERBOARD_HIGH_SCORE_ID";
    public const string leaderboard_total_kills = "LEADERBOARD_TOTAL_KILLS_ID";
    public const string leaderboard_max_wind_speed = "LEADERBOARD_MAX_WIND_SPEED_ID";
}
