// Stand-in for the bl_ mini map plug-in: the indicator manager (the code only declares a field of it).
using UnityEngine;

public class bl_IndicatorManager : MonoBehaviour
{
}
