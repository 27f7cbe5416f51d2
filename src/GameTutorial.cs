using UnityEngine;

/// <summary>
/// Shows one tutorial instruction at a time.
/// </summary>
public class GameTutorial : MonoBehaviour
{
    public GameObject[] Instructions;

    public void ShowInstruction(int step)
    {
        for (int i = 0; i < Instructions.Length; i++)
        {
            Instructions[i].SetActive(i == step);
        }
    }
}
