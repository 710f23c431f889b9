// Stand-in for Unity's ad service (UnityEngine.Advertisements): no ad service is rebuilt; Show
// only logs that an ad was shown.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Show() => Debug.Log("Advertisement shown.");
    }
}
