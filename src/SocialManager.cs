using UnityEngine;

/// <summary>
/// Reports the player's achievements and score to the platform's Social service. Every report is
/// counted, and the ones the service accepted too.
/// </summary>
public class SocialManager
{
    public static readonly SocialManager Instance = new SocialManager();
    public const string LeaderboardScore = "leaderboard_score";
    public const string CarsOwned = "achievement_cars", MatchWins = "achievement_wins",
        Goals = "achievement_goals", Training = "achievement_training";
    public int Reported, Accepted;

    /// <summary>
    /// Progress in percent from the saved profile: cars owned out of 6, 50 wins, 100 goals.
    /// </summary>
    public void ReportAchivements()
    {
        var p = ProfileManager.Instance.Pstats;
        Social.ReportScore(p.PlayerScore, LeaderboardScore, Done);
        ReportAchivementsLocalGlobal(CarsOwned, Percent(p.PlayerPurchasedCars.Count, 6));
        ReportAchivementsLocalGlobal(MatchWins, Percent(p.PlayerMatchWins + p.PlayerLocalMatchWins, 50));
        ReportAchivementsLocalGlobal(Goals, Percent(p.PlayerGoals + p.PlayerLocalGoals, 100));
    }

    /// <summary>
    /// Half for each finished training (attack and defence at 100).
    /// </summary>
    public void ReportTrainning()
    {
        var p = ProfileManager.Instance.Pstats;
        ReportAchivementsLocalGlobal(Training, (p.Attack >= 100 ? 50 : 0) + (p.Defence >= 100 ? 50 : 0));
    }

    public void ReportAchivementsLocalGlobal(string id, double progress)
    {
        Social.ReportProgress(id, progress, Done);
    }

    static double Percent(double value, double full)
    {
        return Mathf.Min(100f, (float)(value * 100 / full));
    }

    void Done(bool ok)
    {
        Reported++;
        if (ok) Accepted++;
        else Debug.Log("Social report not accepted");
    }
}
