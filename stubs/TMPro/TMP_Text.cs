// Stand-in for TextMeshPro: the TMPro namespace. src only names it in a using line (TiTanReborn.cs) and calls nothing from it.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
    }
}
