// Stand-in for the 2DxFX "New Teleportation 2" shader effect: only the fade value the games tween
// (1 hidden, 0 shown). Nothing is drawn.
using UnityEngine;

public class _2dxFX_NewTeleportation2 : MonoBehaviour
{
    public float _Fade;
}
