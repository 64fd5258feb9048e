/*
 * Coroutine helpers that play a named clip on an Animation component and then call back; the
 * caller must run the returned IEnumerator, for example with StartCoroutine. The PlayWithOptions
 * overloads can wait a delay first and can call onUpdate once per frame while playing. They detect
 * the end by polling isPlaying each frame.
 */
using UnityEngine;
using System.Collections;
using System;

public static class AnimationExtensions
{
    public static IEnumerator PlayWithOptions(this Animation animation, string animName, Action onComplete)
    {
        animation.Play(animName);

        // isPlaying is true while any clip on the component plays, so the callback also waits for
        // other clips.
        while (animation.isPlaying)
            yield return null;

        onComplete();
    }
    public static IEnumerator PlayWithOptions(this Animation animation, string animName, float delay, Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        animation.Play(animName);

        while (animation.isPlaying)
            yield return null;

        onComplete();
    }
    public static IEnumerator PlayWithOptions(this Animation animation, string animName, Action onUpdate, Action onComplete)
    {
        animation.Play(animName);

        while (animation.isPlaying)
        {
            onUpdate() ;
            yield return null;
        }

        onComplete();
    }
    public static IEnumerator PlayWithOptions(this Animation animation, string animName, float delay, Action onUpdate, Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        animation.Play(animName);

        while (animation.isPlaying)
        {
            onUpdate() ;
            yield return null;
        }

        onComplete();
    }

    /// <summary>
    /// Unlike PlayWithOptions, this calls onComplete after a fixed time, whether the clip is still
    /// playing or ended earlier.
    /// </summary>
    public static IEnumerator PlayWithDelayCallback(this Animation animation, string animName, float time, Action onComplete)
    {
        animation.Play(animName);
        yield return new WaitForSeconds(time);
        onComplete();
    }
}
