using UnityEngine;

public class ViewGameRunning : View
{
    public TextMesh livesText;

    /// <summary>
    /// Adds the lives to the session, up to maxLives, and shows the count in two digits.
    /// </summary>
    public void PlayIncreaseLives(GameSession session, int maxLives, int livesToAdd)
    {
        session.extraLives = Mathf.Min(maxLives, session.extraLives + livesToAdd);
        livesText.text = session.extraLives.ToString("d2");
    }
}
