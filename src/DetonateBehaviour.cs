/*
 * Wraps an Animator for detonation: Detonate clears ClickButton, fires "explosion_trigger" and
 * marks IsRunnning. A coroutine waits on WaitAnimations for the "Explosion" state on layer 0 and
 * then clears IsRunnning. OnClickButton sets ClickButton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DetonateBehaviour : MonoBehaviour
{
	private Animator animator;

	public bool ClickButton { get; private set; }
	public bool IsRunnning { get; private set; }

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void Update()
	{
	}
	
	public void Detonate()
	{
		IsRunnning = true;
		ClickButton = false;
		animator.SetTrigger("explosion_trigger");
		StartCoroutine(CheckRunning());
	}

	IEnumerator CheckRunning(){
		yield return StartCoroutine(WaitAnimations.WaitForEndAnimationLength(animator, "Explosion", 0));
		IsRunnning = false;
	}

	private void OnClickButton()
	{
		ClickButton = true;
	}
}
