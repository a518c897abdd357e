using UnityEngine;

/// <summary>
/// A number that counts over a range; it shows where the range starts.
/// </summary>
public class TextCounter : MonoBehaviour
{
    public TextMesh text;

    public int from;
    public int to;

    public void SetRange(int from, int to)
    {
        this.from = from;
        this.to = to;

        text.text = from.ToString();
    }
}
