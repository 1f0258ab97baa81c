// Stand-in for 2DxFX's burning sprite effect (_2dxFX_BurningFX); drawing is plain, only enabled matters.
using UnityEngine;

public class _2dxFX_BurningFX : MonoBehaviour
{
}
