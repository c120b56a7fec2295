/// <summary>
/// The race mode that CarCharacter reads: Common offers resurgence after a crash, and EndLess
/// chains levels through teleport points.
/// </summary>
public enum LevelStata
{
    Common,
    EndLess,
}
