/*
 * The ground bomb: a ColliderControl trigger that also holds BombState. Setting BombState raises
 * OnBombStateChanged(new, old) only when the value changes, so assigning the same state twice
 * notifies once. The event starts with an empty handler so it can be raised without a null check.
 */
using UnityEngine;

[RequireComponent(typeof (Collider))]
public class BombOnGroundBehaviour : ColliderControl
{
	public delegate void BombStateChangedDelegate(BombState @new, BombState old);

	public event BombStateChangedDelegate OnBombStateChanged = (@new, old) => {};

	private BombState _bombState;
	public BombState BombState
	{
		get { return _bombState; }
		set
		{
			if(_bombState != value)
			{
				BombState old = _bombState;
				_bombState = value;
				OnBombStateChanged(value, old);
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		OnBombStateChanged += BombOnGroundBehaviour_OnBombStateChanged;
	}

	protected override void OnDisable()
	{
		OnBombStateChanged -= BombOnGroundBehaviour_OnBombStateChanged;
	}

	private void BombOnGroundBehaviour_OnBombStateChanged(BombState @new, BombState old)
	{
	}
}
