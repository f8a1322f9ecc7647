/*
 * Shows queued popup messages one at a time. Update starts the next message when none is showing.
 * Each message stays for _displayTime seconds, then the panel stays hidden for _breakTime before
 * the next one. ClearMessages stops the running display, hides the panel and drops pending
 * messages.
 */
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class PopupMessageBehaviour : LegionBehaviour
{
    [SerializeField]
    private Text _text;

    [SerializeField]
    private GameObject _panel;

    private bool _isMessageDiplaying;

    [SerializeField]
    private float _displayTime = 2f;

    [SerializeField]
    private float _breakTime = 1f;

    private Queue<string> _queue = new Queue<string>();

    public void DisplayPopupMessage(string message)
    {
        _queue.Enqueue(message);
    }

    public void ClearMessages()
    {
        StopAllCoroutines();
        _isMessageDiplaying = false;
        _panel.SetActive(false);
        _queue.Clear();
    }

    private void Update()
    {
        if (!_isMessageDiplaying && _queue.Count > 0)
        {
            string message = _queue.Dequeue();
            StartCoroutine(DisplayMesasgeProcess(message));
        }
    }

    private IEnumerator DisplayMesasgeProcess(string message)
    {
        _isMessageDiplaying = true;
        _text.text = message;
        _panel.SetActive(true);

        yield return new WaitForSeconds(_displayTime);

        _text.text = string.Empty;
        _panel.SetActive(false);

        yield return new WaitForSeconds(_breakTime);

        // Reset only after the break, so consecutive messages are separated by the gap.
        _isMessageDiplaying = false;
    }
}
