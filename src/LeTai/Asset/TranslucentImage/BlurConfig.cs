/*
 * Empty ScriptableObject subclass, so its assets hold no data of their own.
 */
using UnityEngine;

namespace LeTai.Asset.TranslucentImage
{
    public class BlurConfig : ScriptableObject
    {
    }
}
