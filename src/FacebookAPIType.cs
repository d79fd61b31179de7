/// <summary>
/// Names the three leaderboard requests: friends, global and score submission.
/// </summary>
public enum FacebookAPIType
{
    Friends, Global, SubmitScore
}
