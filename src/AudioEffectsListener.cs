using UnityEngine;

/// <summary>
/// Sits beside the player's audio listener and plays the effect sounds that colour what the player
/// hears (the ringing after a flashbang, heavy breathing). StopAudioEffects silences them, as on
/// respawn.
/// </summary>
public class AudioEffectsListener : MonoBehaviour
{
    [SerializeField]
    private AudioSource _effectsSource;

    public void StopAudioEffects()
    {
        if (_effectsSource != null)
        {
            _effectsSource.Stop();
        }
    }
}
