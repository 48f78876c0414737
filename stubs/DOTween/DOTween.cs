// Stand-in for DOTween (namespace DG.Tweening): the built files only name the namespace in a using (its one caller, src/WorldMap.2.cs, is left out), so it is empty.
namespace DG.Tweening
{
}
