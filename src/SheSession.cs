/// <summary>
/// What one run of the game holds: its progress, its clock and its music.
/// </summary>
public class SheSession
{
    public GameSession gameSession;
    public SheTimeProvider sheTime;
    public MusicPlayer musicPlayer;
}

public class GameSession
{
    public int usedPoolFlags;
    public int extraLives;
}
