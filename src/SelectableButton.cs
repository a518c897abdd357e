/*
 * Links a button to up to four neighbours so focus can move up, down, left or right between
 * buttons. The neighbours come from serialized fields or from SetNeighboursFrom. That method picks
 * the nearest exactly aligned button in each direction and uses the given fallback when none is
 * found. GetButtonInDirection and ThisOrNext call each other to walk along one direction, passing
 * over buttons whose currentlySelectable is false. OnDrawGizmos draws the links as arrows in the
 * editor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectableButton : DefaultButton
{
	/// <summary>
	/// Hop limit for the walk. A run of unselectable buttons longer than this, or a loop of them,
	/// yields null instead of recursing without end.
	/// </summary>
	const int MAX_STEPS = 10;

	public enum Direction
	{
		Up,
		Down,
		Left,
		Right
	}

	[SerializeField] protected SelectableButton neighbourUp;
	[SerializeField] protected SelectableButton neighbourDown;
	[SerializeField] protected SelectableButton neighbourLeft;
	[SerializeField] protected SelectableButton neighbourRight;
    protected bool currentlySelectable = true;

    public virtual void Select(SelectableButton previous, Direction previousToNewDirection)
    {
    }

    public virtual void Deselect()
    {
    }

    public SelectableButton GetButtonInDirection(Direction direction)
    {
        return GetButtonInDirection(direction, 0);
    }

	/// <summary>
	/// Follows the neighbour in the given direction, and that neighbour either returns itself or
	/// carries on. steps counts the hops. Example: A's right neighbour B is unselectable and B's
	/// right neighbour is C. A.GetButtonInDirection(Right) calls B.ThisOrNext(Right, 1), which
	/// calls B.GetButtonInDirection(Right, 1), and then C.ThisOrNext(Right, 2) returns C. A null
	/// neighbour ends the walk with null.
	/// </summary>
	private SelectableButton GetButtonInDirection(Direction direction, int steps)
	{
		switch(direction)
		{
			case Direction.Up:
				if(neighbourUp == null) return null;
				return neighbourUp.ThisOrNext(direction, steps + 1);
			case Direction.Down:
				if(neighbourDown == null) return null;
				return neighbourDown.ThisOrNext(direction, steps + 1);
			case Direction.Left:
				if(neighbourLeft == null) return null;
				return neighbourLeft.ThisOrNext(direction, steps + 1);
			case Direction.Right:
				if(neighbourRight == null) return null;
				return neighbourRight.ThisOrNext(direction, steps + 1);
		}
		return null;
	}

	private SelectableButton ThisOrNext(Direction direction, int steps)
	{
		// Checked before selectability, so the eleventh button along returns null even if it is
		// selectable.
		if(steps > MAX_STEPS) return null;

		if(currentlySelectable)
        {
            return this;
        }
		else
        {
            return GetButtonInDirection(direction, steps);
        }
	}

	public void SetNeighboursFrom(SelectableButton[] buttons, SelectableButton fallbackUp, SelectableButton fallbackDown, SelectableButton fallbackLeft, SelectableButton fallbackRight)
	{
        neighbourUp = null;
		neighbourDown = null;
		neighbourLeft = null;
		neighbourRight = null;

		float closestUpDistance = float.MaxValue;
		// Down and left hold negative offsets, so closer means larger. These starting values are
		// never compared on the first match, because a null neighbour is always replaced.
		float closestDownDistance = float.MinValue;
		float closestLeftDistance = float.MinValue;
		float closestRightDistance = float.MaxValue;

		for(int i = 0; i < buttons.Length; ++i)
		{
			SelectableButton button = buttons[i];
			if(button == this) continue;

			float relativeX = button.transform.position.x - transform.position.x;
			float relativeY = button.transform.position.y - transform.position.y;
			
			// Only buttons with exactly the same x (or y) count, compared with exact float
			// equality. Diagonal buttons and a button at the same position are ignored. Example:
			// buttons straight above at +3 and +1 make the one at +1 neighbourUp. On a tie, the
			// earlier button in the array is kept.
			if(relativeX == 0)
			{
				if(relativeY > 0)
				{
                    if (neighbourUp == null || closestUpDistance > relativeY)
                    {
                        neighbourUp = button;
                        closestUpDistance = relativeY;
                    }
				}
				else if(relativeY < 0)
				{
                    if (neighbourDown == null || closestDownDistance < relativeY)
                    {
                        neighbourDown = button;
                        closestDownDistance = relativeY;
                    }
				}
			}
			else if(relativeY == 0)
			{
				if(relativeX > 0)
				{
                    if (neighbourRight == null || closestRightDistance > relativeX)
                    {
                        neighbourRight = button;
                        closestRightDistance = relativeX;
                    }
				}
				else if(relativeX < 0)
				{
                    if (neighbourLeft == null || closestLeftDistance < relativeX)
                    {
                        neighbourLeft = button;
                        closestLeftDistance = relativeX;
                    }
				}
			}
		}

		if(neighbourUp == null) 	neighbourUp = fallbackUp;
		if(neighbourDown == null) 	neighbourDown = fallbackDown;
		if(neighbourLeft == null) 	neighbourLeft = fallbackLeft;
		if(neighbourRight == null) 	neighbourRight = fallbackRight;
	}

	void OnDrawGizmos()
	{
		// Each arrow starts 20 units off to one side, so the up and down arrows (and the left and
		// right arrows) between the same pair of buttons don't overlap.
		if( neighbourUp != null) 	DrawArrow.ForGizmo(transform.position + Vector3.right * 20, 	neighbourUp.transform.position - transform.position, Color.white, 60, 20);
		if( neighbourDown != null) 	DrawArrow.ForGizmo(transform.position + Vector3.left * 20, 	neighbourDown.transform.position - transform.position, Color.yellow, 60, 20);
		if( neighbourLeft != null) 	DrawArrow.ForGizmo(transform.position + Vector3.up * 20, 	neighbourLeft.transform.position - transform.position, Color.white, 60, 20);
		if( neighbourRight != null) DrawArrow.ForGizmo(transform.position + Vector3.down * 20, 	neighbourRight.transform.position - transform.position, Color.yellow, 60, 20);
	}
}
