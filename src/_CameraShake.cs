using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shakes the cameras in its list. Each DoShake swings the cameras numberOfShakes times to a
/// random offset and back: positions by up to shakeAmount * distance, rotations by up to
/// rotationAmount degrees per axis, speed swings per second, each swing smaller by the factor
/// (1 - decay). Shakes add up and leave the cameras where they were.
/// </summary>
public class _CameraShake : MonoBehaviour
{
    public List<Camera> cameras = new List<Camera>();

    /// <summary>
    /// guiShakeModifier scales a shake of the GUI, which this game does not shake.
    /// </summary>
    public void DoShake(int numberOfShakes, Vector3 shakeAmount, Vector3 rotationAmount, float distance, float speed, float decay, float guiShakeModifier, bool multiplyByTimeScale)
    {
        if (numberOfShakes <= 0 || speed <= 0f)
        {
            return;
        }
        StartCoroutine(Shake(numberOfShakes, shakeAmount * distance, rotationAmount, speed, decay, multiplyByTimeScale));
    }

    private IEnumerator Shake(int numberOfShakes, Vector3 positionAmount, Vector3 rotationAmount, float speed, float decay, bool multiplyByTimeScale)
    {
        Vector3 appliedPosition = Vector3.zero;
        Vector3 appliedRotation = Vector3.zero;
        float scale = 1f;
        for (int i = 0; i < numberOfShakes; i++)
        {
            Vector3 targetPosition = RandomOffset(positionAmount * scale);
            Vector3 targetRotation = RandomOffset(rotationAmount * scale);
            // One swing goes out and back: sin(0..pi) over 1 / speed seconds.
            for (float t = 0f; t < 1f; t += (multiplyByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime) * speed)
            {
                float swing = Mathf.Sin(t * Mathf.PI);
                Apply(targetPosition * swing - appliedPosition, targetRotation * swing - appliedRotation);
                appliedPosition = targetPosition * swing;
                appliedRotation = targetRotation * swing;
                yield return null;
            }
            Apply(-appliedPosition, -appliedRotation);
            appliedPosition = Vector3.zero;
            appliedRotation = Vector3.zero;
            scale *= Mathf.Clamp01(1f - decay);
        }
    }

    private void Apply(Vector3 position, Vector3 rotation)
    {
        foreach (Camera c in cameras)
        {
            if (c == null)
            {
                continue;
            }
            Transform t = c.transform;
            t.localPosition += position;
            t.localEulerAngles += rotation;
        }
    }

    private static Vector3 RandomOffset(Vector3 amount)
    {
        return new Vector3(Random.Range(-amount.x, amount.x), Random.Range(-amount.y, amount.y), Random.Range(-amount.z, amount.z));
    }
}
