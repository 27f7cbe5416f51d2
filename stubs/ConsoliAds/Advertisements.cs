// Stand-in for UnityEngine.Advertisements (the ad network's Unity Ads namespace), which src imports but uses nothing from;
// the placeholder type only makes the namespace exist for `using` across assemblies.
namespace UnityEngine.Advertisements { internal class Placeholder { } }
