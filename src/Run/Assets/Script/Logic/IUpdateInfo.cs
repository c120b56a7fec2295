/// <summary>
/// Implementers update themselves from the PlayerData passed in.
/// </summary>
public interface IUpdateInfo
{
    void UpdatePlayerInfo(PlayerData pd);
}
