// Stand-in for Google Analytics for Unity: namespace GoogleAnalyticsV3 with its tracker component, which records nothing.
using UnityEngine;

namespace GoogleAnalyticsV3
{
    public class GoogleAnalyticsV4 : MonoBehaviour
    {
    }
}
