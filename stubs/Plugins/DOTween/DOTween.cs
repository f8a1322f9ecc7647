// Stand-in for DOTween: the DG.Tweening namespace that src/ imports (src/ calls no tween member, so none is written).
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
