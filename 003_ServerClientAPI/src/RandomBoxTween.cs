/*
 * Hides the box parts at start, loops a rotation tween, and fades the active parts in and out in
 * turn, for `time` seconds each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RandomBoxTween : MonoBehaviour
{
    [SerializeField]
    private TweenRotation boxTween;

    [SerializeField]
    private float time = 1f;

    [SerializeField]
    private List<UIWidget> inBoxParts = new List<UIWidget>();

    private Func<UIWidget, bool> activeWidget = u => u != null && u.gameObject.activeInHierarchy;

    private void Start()
    {
        foreach (var part in inBoxParts)
        {
            part.alpha = 0f;
        }
    }

    private void Update()
    {
        // True only in the frame just after Time.time passes a multiple of the tween duration,
        // which restarts the rotation.
        if (Time.time % boxTween.duration < Time.deltaTime)
        {
            boxTween.ResetToBeginning();
            boxTween.PlayForward();
        }

        if (inBoxParts.Count(activeWidget) > 1)
        {
            var randomRepeatTime = Time.time % (inBoxParts.Count(activeWidget) * time);

            // With 3 active parts, time 1 and Time.time 4.5: 4.5 mod 3 = 1.5, so index is 1 and
            // alpha is PingPong(1, 1) = 1, the peak of its slot.
            var index = Mathf.FloorToInt(randomRepeatTime / time);

            inBoxParts.Where(activeWidget).ElementAt(index).alpha = Mathf.PingPong(Time.time % time / time * 2, 1f);
        }
        else if (inBoxParts.Count(activeWidget) == 1)
        {
            inBoxParts.First(activeWidget).alpha = 1f;
        }
    }
}
