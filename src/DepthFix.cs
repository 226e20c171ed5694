/*
 * Enables depth texture on any camera rendering this object, editor included.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class DepthFix : MonoBehaviour
{
    void OnWillRenderObject()
    {
        Camera.current.depthTextureMode |= DepthTextureMode.Depth;
    }
}
