using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The voice lines a player says in one situation, set up on the player prefab.
/// </summary>
[System.Serializable]
public class VoiceReply
{
    public enum VoiceReplyTypeEnum
    {
        Grenade,
        Reloading
    }

    public VoiceReplyTypeEnum Type;
    public List<AudioClip> Clips = new List<AudioClip>();
}
