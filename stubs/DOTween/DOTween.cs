// Stand-in for DOTween: the DG.Tweening namespace. src only names it in using lines (TiTanReborn.cs, SendTroopsPartPanelComp.cs) and calls no tween.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
