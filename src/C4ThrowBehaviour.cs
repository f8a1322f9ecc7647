/*
 * Wraps an Animator for the throw: Launch resets ThrowGrenade and fires "throw_trigger", and
 * OnThrow sets ThrowGrenade. Update overwrites IsRunnning each frame with whether layer 0 is in
 * the "Throw" state.
 */
using UnityEngine;

public class C4ThrowBehaviour : MonoBehaviour
{
	private Animator animator;

	public bool ThrowGrenade { get; private set; }
	public bool IsRunnning { get; private set; }

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void Update()
	{
		IsRunnning = animator.GetCurrentAnimatorStateInfo(0).IsName("Throw");
	}
	
	public void Launch(){
		IsRunnning = true;
		ThrowGrenade = false;
		animator.SetTrigger("throw_trigger");
	}

	private void OnThrow()
	{
		ThrowGrenade = true;
	}
}
