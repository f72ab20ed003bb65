using UnityEngine;

/// <summary>
/// Sits on the food's "Eat Trigger" and counts the enemies at the food; 0 means the food is free.
/// </summary>
public class CountObjectsScript : MonoBehaviour
{
    private int count;

    public void Inc()
    {
        count++;
    }

    public void Dec()
    {
        count--;
    }

    public int Get()
    {
        return count;
    }
}
