// Stands in for TextMesh Pro (TMPro), the Unity engine's text package: the scripts only hold its
// text type.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Component
    {
    }
}
