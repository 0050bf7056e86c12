using UnityEngine;

/// <summary>
/// The player's survival needs: thirst from 0 (parched) to 100 (quenched).
/// </summary>
public class PlayerSurvival : MonoBehaviour
{
    [Header("Жажда")]
    [Range(0f, 100f)]
    public float thirst = 100f;
}
