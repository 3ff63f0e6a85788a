/*
 * Plays a one-shot scale pulse on a UI element: after PlayEffect, each Update applies the curve's
 * value at the elapsed time to all three axes until the curve's last key time, then resets the
 * timer, the flag and the scale to one.
 */
using UnityEngine;

public class CollectBonusEffect : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private AnimationCurve animateCurve;

    private float animateTimer;
    
    private bool isAnimating;

    private float AnimateLength
    {
        get { return animateCurve.keys[animateCurve.keys.Length - 1].time; }
    }

    /// <summary>
    /// A call made during a pulse does not restart it.
    /// </summary>
    public void PlayEffect()
    {
        isAnimating = true;
    }

    private void Update()
    {
        if (isAnimating)
        {
            animateTimer += Time.deltaTime;
            var scale = animateCurve.Evaluate(animateTimer);
            rectTransform.localScale = new Vector3(scale, scale, scale);

            if (animateTimer >= AnimateLength)
            {
                animateTimer = 0f;
                isAnimating = false;
                rectTransform.localScale = Vector3.one;
            }
        }
    }
}
