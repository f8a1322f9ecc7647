using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A picker with left and right arrows that steps round a list of choices and shows the selected
/// one's display name (localized) on its label.
/// </summary>
public class ArrowButton : MonoBehaviour
{
    public List<ArrowButtonContent> Content = new List<ArrowButtonContent>();

    public Text Label;

    /// <summary>
    /// Called with the newly selected choice whenever the selection changes.
    /// </summary>
    public Action<ArrowButtonContent> OnContenChanged;

    private int _selected;

    private void Start()
    {
        ShowSelected();
    }

    public ArrowButtonContent GetSelectedContent()
    {
        return Content.Count > 0 ? Content[_selected] : null;
    }

    public void SelectFirst()
    {
        Select(0);
    }

    /// <summary>
    /// Right arrow.
    /// </summary>
    public void Next()
    {
        Select(_selected + 1);
    }

    /// <summary>
    /// Left arrow.
    /// </summary>
    public void Previous()
    {
        Select(_selected - 1);
    }

    private void Select(int index)
    {
        if (Content.Count == 0)
        {
            return;
        }
        _selected = (index % Content.Count + Content.Count) % Content.Count;
        ShowSelected();
        if (OnContenChanged != null)
        {
            OnContenChanged(Content[_selected]);
        }
    }

    private void ShowSelected()
    {
        ArrowButtonContent content = GetSelectedContent();
        if (Label != null && content != null)
        {
            Label.text = ScriptLocalization.Get(content.DisplayName);
        }
    }
}
