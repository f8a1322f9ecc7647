using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Voice of another player: says a random line of the asked reply type through its audio source.
/// A line is not cut off by the next one; replies asked while one plays are dropped.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PlayerVoice : MonoBehaviour
{
    public List<VoiceReply> VoiceReplies = new List<VoiceReply>();

    private AudioSource _audioSource;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    public void PlayVoiceReply(VoiceReply.VoiceReplyTypeEnum type)
    {
        if (_audioSource == null || _audioSource.isPlaying)
        {
            return;
        }
        foreach (VoiceReply reply in VoiceReplies)
        {
            if (reply.Type == type && reply.Clips.Count > 0)
            {
                _audioSource.clip = reply.Clips[Random.Range(0, reply.Clips.Count)];
                _audioSource.Play();
                return;
            }
        }
    }
}
