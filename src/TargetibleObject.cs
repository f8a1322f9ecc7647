using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks an object that the aim assist and the name titles can find on screen. Its head and body
/// are boxes in the object's local space; their screen rectangles come from the main camera. While
/// enabled and allowed, the target is listed in VisibleTargetList.
/// </summary>
public class TargetibleObject : MonoBehaviour
{
    public static readonly List<TargetibleObject> VisibleTargetList = new List<TargetibleObject>();

    [SerializeField] private Vector3 _headCenter = new Vector3(0f, 1.65f, 0f);
    [SerializeField] private Vector3 _headSize = new Vector3(0.3f, 0.3f, 0.3f);
    [SerializeField] private Vector3 _bodyCenter = new Vector3(0f, 1f, 0f);
    [SerializeField] private Vector3 _bodySize = new Vector3(0.6f, 1f, 0.4f);

    private bool _isAllowed = true;

    /// <summary>
    /// A target that is not allowed (an ally, an own charge) stays off the list.
    /// </summary>
    public bool IsAllowed
    {
        get { return _isAllowed; }
        set
        {
            _isAllowed = value;
            UpdateListing();
        }
    }

    public Rect HeadProjectionToScreen
    {
        get { return ProjectBox(_headCenter, _headSize); }
    }

    public Rect BodyProjectionToScreen
    {
        get { return ProjectBox(_bodyCenter, _bodySize); }
    }

    /// <summary>
    /// True while the target is in front of the main camera and its head or body rectangle
    /// overlaps the screen.
    /// </summary>
    public bool IsFitsInCamera
    {
        get
        {
            Camera camera = Camera.main;
            if (camera == null || camera.WorldToScreenPoint(GetTargetPoint()).z <= 0f)
            {
                return false;
            }
            Rect screen = new Rect(0f, 0f, Screen.width, Screen.height);
            return screen.Overlaps(HeadProjectionToScreen) || screen.Overlaps(BodyProjectionToScreen);
        }
    }

    /// <summary>
    /// The world position of the body's centre.
    /// </summary>
    public Vector3 GetTargetPoint()
    {
        return transform.TransformPoint(_bodyCenter);
    }

    private void OnEnable()
    {
        UpdateListing();
    }

    private void OnDisable()
    {
        VisibleTargetList.Remove(this);
    }

    private void UpdateListing()
    {
        bool listed = VisibleTargetList.Contains(this);
        bool shouldBeListed = _isAllowed && isActiveAndEnabled;
        if (shouldBeListed && !listed)
        {
            VisibleTargetList.Add(this);
        }
        else if (!shouldBeListed && listed)
        {
            VisibleTargetList.Remove(this);
        }
    }

    /// <summary>
    /// The screen rectangle around the eight corners of a local box; empty without a main camera
    /// or when the box is behind it.
    /// </summary>
    private Rect ProjectBox(Vector3 center, Vector3 size)
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return new Rect();
        }
        float xMin = float.MaxValue;
        float yMin = float.MaxValue;
        float xMax = float.MinValue;
        float yMax = float.MinValue;
        Vector3 half = size * 0.5f;
        for (int i = 0; i < 8; i++)
        {
            Vector3 corner = new Vector3(
                (i & 1) == 0 ? -half.x : half.x,
                (i & 2) == 0 ? -half.y : half.y,
                (i & 4) == 0 ? -half.z : half.z);
            Vector3 point = camera.WorldToScreenPoint(transform.TransformPoint(center + corner));
            if (point.z <= 0f)
            {
                return new Rect();
            }
            xMin = Mathf.Min(xMin, point.x);
            yMin = Mathf.Min(yMin, point.y);
            xMax = Mathf.Max(xMax, point.x);
            yMax = Mathf.Max(yMax, point.y);
        }
        return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
    }
}
