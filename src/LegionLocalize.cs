/*
 * An empty component: its constructor and Start do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LegionLocalize : MonoBehaviour
{
    public LegionLocalize()
    {

    }

    void Start()
    {
    }
}
