// Stands in for the namespace Holoville.HOTween.Core.Extensions, imported by src but none of its members called.
namespace Holoville.HOTween.Core.Extensions
{
    public static class HOTweenExtensions
    {
    }
}
