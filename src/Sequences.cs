/*
 * Builds a DOTween sequence. It moves up while rotating, then squashes on Y, and a relative X move
 * runs across the whole span. The sequence yoyos four times.
 */
using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(target.DOMoveY(2, 1));
        seq.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        seq.Append(target.DOScaleY(.2f, 1));
        // Duration() here is 2 seconds, because the Join runs in parallel with the first step.
        // Inserting at 0 makes the X move cover both steps.
        seq.Insert(0, target.DOMoveX(4, seq.Duration()).SetRelative());
        seq.SetLoops(4, LoopType.Yoyo);
    }
}
