/// <summary>
/// The four reward kinds: coconuts, speed, shield and XP.
/// </summary>
public enum RewardType
{
    COCONUTS, SPEED, SHIELD, XP
}
