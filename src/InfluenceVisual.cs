using UnityEngine;

/// <summary>
/// Scales a one-cell sprite to cover a room's reach.
/// </summary>
public class InfluenceVisual : MonoBehaviour
{
    // x cells left and right, y cells up and down.
    public void SetInfluence(int x, int y)
    {
        transform.localScale = new Vector3(2 * x + 1, 2 * y + 1, 1f);
    }
}
