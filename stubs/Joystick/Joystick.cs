// Stand-in for the on-screen joystick asset: a component whose Position the host sets (zero unless told).
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public Vector2 Position { get; set; }
}
