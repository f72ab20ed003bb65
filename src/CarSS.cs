using UnityEngine;

/// <summary>
/// The player car's script: its Health, which enemies and missiles lower (0..1), and the flags of
/// the three hold buttons, which KnopkaResetPoint sets.
/// </summary>
public class CarSS : MonoBehaviour
{
    public static float Health = 1;
    public static bool knjmpvj;
    public static bool knvervj;
    public static bool knnazvj;
}
