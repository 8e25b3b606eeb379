using UnityEngine;

/// <summary>
/// Shows the model of the equipped arrow
/// </summary>
public class ArrowTypeChanger : MonoBehaviour {

    public GameObject[] arrowModels;

    public void ChangeArrow(int index, bool flag)
    {
        for (int i = 0; i < arrowModels.Length; i++)
        {
            arrowModels[i].SetActive(i == index);
        }
    }
}
