/*
 * Turns trigger enter, exit and stay into events that pass this control as owner. The events start
 * with empty handlers so raising never hits null. Enabling or disabling the component toggles the
 * inspector-assigned _collider, so derived overrides must call base to keep that.
 */
using UnityEngine;
using CaltaTix.Legion;

[RequireComponent(typeof(Collider))]
public class ColliderControl : LegionBehaviour
{
	public delegate void ColliderEventHandler(ColliderControl owner, Collider other);

	public event ColliderEventHandler OnEnter = (owner, other) => {};
	public event ColliderEventHandler OnExit = (owner, other) => {};
	public event ColliderEventHandler OnStay = (owner, other) => {};

	[SerializeField]
	private Collider _collider;

	protected virtual void OnEnable()
	{
		_collider.enabled = true;
	}

	protected virtual void OnDisable()
	{
		_collider.enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		OnEnter(this, other);
	}

	private void OnTriggerExit(Collider other)
	{
		OnExit(this, other);
	}

	private void OnTriggerStay(Collider other)
	{
		OnStay(this, other);
	}
}
