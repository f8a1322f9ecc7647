/*
 * Plays a random impact clip at a random pitch on start and on each re-enable, shows debris only
 * when ground is just below, and detaches the explosion projector so it no longer follows this
 * object.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxBase : MonoBehaviour
{
    protected AudioSource m_Audio ;
    public List<AudioClip> m_ImpactSounds = new List<AudioClip>();
    public Projector ExplosionProjector;
    public List<GameObject> _debrisObjects;

    public Vector2 SoundImpactPitch = new Vector2(1, 1.5f);

    void Awake()
    {
        m_Audio = GetComponent<AudioSource>();
    }
    // Use this for initialization
    void Start()
    {
        CheckGrounded();
        PlaySound();

		if( ExplosionProjector != null )
		{
			ExplosionProjector.transform.parent = null;
		}
    }

    private void CheckGrounded()
    {
        if (_debrisObjects == null || _debrisObjects.Count == 0)
            return;

        bool isGrounded = false;
        RaycastHit hit;
        Vector3 aim = transform.TransformDirection(Vector3.down);
        // Casts one unit along the object's local down; debris appears only if the first hit is
        // tagged Ground.
        if (Physics.Raycast(transform.position, aim, out hit, 1f))
        {
            if (hit.collider.gameObject.tag == "Ground")
                isGrounded = true;
        }

        foreach (GameObject go in _debrisObjects)
        {
            if(go != null)
                go.gameObject.SetActive(isGrounded);
        }
    }

    void OnEnable()
    {
		PlaySound ();
    }

	void PlaySound()
	{
		if (m_Audio != null && !m_Audio.isPlaying && m_ImpactSounds.Count > 0)
		{			
			m_Audio.volume = PW_AudioSys.instance.GetEffectsVolume();
			// Pitch scales with time scale: range 1 to 1.5 at time scale 0.5 gives 0.5 to 0.75.
			m_Audio.pitch = Random.Range (SoundImpactPitch.x, SoundImpactPitch.y) * Time.timeScale;
			m_Audio.PlayOneShot (m_ImpactSounds [Random.Range (0, m_ImpactSounds.Count)]);
		}
	}
}
