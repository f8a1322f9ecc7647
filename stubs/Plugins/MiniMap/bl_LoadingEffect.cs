// Stand-in for the bl_ mini map plug-in: the loading spinner widget, a flag holder.
using UnityEngine;

public class bl_LoadingEffect : MonoBehaviour
{
    public bool isLoading;
}
