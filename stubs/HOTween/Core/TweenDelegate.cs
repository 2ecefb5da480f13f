// Stands in for Holoville.HOTween.Core.TweenDelegate: the callback types of tweens.
namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}
