using UnityEngine;

/// <summary>
/// The hero's keys: Jump on Space and Run on the right arrow.
/// </summary>
public class SWMDInput
{
    public class Button
    {
        private KeyCode key;

        public Button(KeyCode key)
        {
            this.key = key;
        }

        public bool IsPressed { get { return Input.GetKey(key); } }
    }

    public Button Jump = new Button(KeyCode.Space);
    public Button Run = new Button(KeyCode.RightArrow);
}
