/*
 * Plays a random footstep clip from a step counter that advances each physics tick while the
 * character is grounded, alive and not crouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootstepManager : MonoBehaviour
{
  protected CharacterController m_CharacterController;
  protected MSPFps FPSController;
  private PW_AudioSys _audioSystem;
  public List<AudioClip> m_FootstepSounds;
  private float m_NextStep;
  private AudioSource m_AudioSource;
  private CrouchingController _crouchingController;
  public float m_StepTime = 1f;
  public float m_StepInterval = 4f;
  public float m_StepCycle = 1f;
  public float RunStepCycle = 1.3f;

  private void Start()
  {
    _audioSystem = FindObjectOfType<PW_AudioSys>();
    m_CharacterController = gameObject.GetComponent<CharacterController>();
    FPSController = gameObject.GetComponent<MSPFps>();
    _crouchingController = gameObject.GetComponent<CrouchingController>();
    m_AudioSource = GetComponent<AudioSource>();
  }

  private void FixedUpdate()
  {
    ProgressStepCycle();
  }

  private void ProgressStepCycle()
  {
    if (!m_CharacterController.isGrounded || FPSController.IsDead || _crouchingController.IsCrouched)
      return;
    float playerSpeed = FPSController.PlayerSpeed;
    // The advance is m_StepTime × (RunStepCycle when running, else 1.1) × speed × fixedDeltaTime.
    // Walking at speed 5 with a 0.02 s tick that is 0.11 per tick, so the default interval of 4
    // spaces steps about 37 ticks (0.74 s) apart.
    if (playerSpeed > 0f)
      m_StepCycle += m_StepTime * (FPSController.IsRun ? RunStepCycle : 1.1f) * playerSpeed * Time.fixedDeltaTime;
    if (m_StepCycle <= m_NextStep)
      return;
    // m_NextStep starts at 0, below the initial cycle of 1, so the first qualifying tick plays a
    // step at once.
    m_NextStep = m_StepCycle + m_StepInterval;
    PlayFootStepAudio();
  }

  private void PlayFootStepAudio()
  {
    if (!m_CharacterController.isGrounded)
      return;
    int index = Random.Range(0, m_FootstepSounds.Count);
    m_AudioSource.PlayOneShot(m_FootstepSounds[index], _audioSystem.GetEffectsVolume());
  }
}
