/*
 * Serializable pairing of a weapon animation action with its audio clip and a name.
 */
using UnityEngine;

[System.Serializable]
public class WeaponAnimationState
{
    public WeaponAnimationStateAction Action;

    public AudioClip _audioClipAction;

    public string _name;
}
