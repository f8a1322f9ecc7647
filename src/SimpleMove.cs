/*
 * Slides the object in local space between its start position and that position plus an offset, at
 * a fixed speed, via a coroutine started by Move or MoveBack, both also in the inspector context
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleMove : MonoBehaviour
{
    [SerializeField]
    private Vector3 _offsetMove;

    private Vector3 _originalPosition;
    private Vector3 _targetPosition;
    [SerializeField]
    private float _speed = 0.01f;

    // Use this for initialization
    void Start()
    {
        _originalPosition = transform.localPosition;
    }

    [ContextMenu("Move")]
    public void Move()
    {
        _targetPosition = _originalPosition + _offsetMove;
        StartCoroutine(MoveProcess());
    }

    [ContextMenu("MoveBack")]
    public void MoveBack()
    {
        _targetPosition = _originalPosition;
        StartCoroutine(MoveProcess());
    }

    private IEnumerator MoveProcess()
    {
        while (transform.localPosition != _targetPosition)
        {
            // MoveTowards never overshoots, so the loop ends on the target; speed is units per
            // second.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _targetPosition, _speed * Time.deltaTime);
            yield return null;
        }
    }
}
