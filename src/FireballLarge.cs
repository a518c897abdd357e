/// <summary>
/// Adds no members: it flies, pauses and resumes as Fireball does.
/// </summary>
public class FireballLarge : Fireball
{
}
