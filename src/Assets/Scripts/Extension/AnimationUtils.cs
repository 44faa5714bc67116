/*
 * Shakes a GameObject in X and Y with DOTween. If the target is missing, it returns null instead
 * of a tween.
 */
using DG.Tweening;
using UnityEngine;

public static class AnimationUtils
{
    public static Tween Shake(GameObject target, float duration = 0.5f, float strength = 0.5f, int vibrato = 10)
    {
        if (!target) return null;
        return target.transform.DOShakePosition(duration, new Vector3(strength, strength, 0), vibrato);
    }
}
