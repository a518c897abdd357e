using UnityEngine;

/// <summary>
/// The equipment that the hero wears: the apperances below this object.
/// </summary>
public class SwagInventory : MonoBehaviour
{
    public void ShowEquipment()
    {
        foreach (SwagPlayerApperance apperance in GetComponentsInChildren<SwagPlayerApperance>(true))
        {
            apperance.Synch();
        }
    }

    public void HideEquipment()
    {
        foreach (SwagPlayerApperance apperance in GetComponentsInChildren<SwagPlayerApperance>(true))
        {
            apperance.gameObject.SetActive(false);
        }
    }
}
