/*
 * StartFuwafuwa pulses the scale from 1 to 1.1 and back three times, taking 2.4 s. A second
 * sequence starts at the same time and, after 2.5 s, shrinks the object to zero while shifting it
 * by (-25, -40), then puts back its starting local position.
 */
using DG.Tweening;
using UnityEngine;

public class FuwaFuwaShun : MonoBehaviour {

    public void StartFuwafuwa()
    {
        Vector3 startPos = transform.localPosition;

        transform.localScale = Vector3.one;
        float t = 0.4f;

        var seq = DOTween.Sequence();

        seq.Append( transform.DOScale( 1.1f, t ).SetEase( Ease.Linear ) );
        seq.Append( transform.DOScale( 1.0f, t ).SetEase( Ease.Linear ) );
        seq.SetLoops(3);


        var seq2 = DOTween.Sequence();
        seq2.AppendInterval(2.5f);
        seq2.Append( transform.DOScale( 0.0f ,0.4f ) );
        seq2.Join( transform.DOLocalMove( new Vector3(-25.0f, -40.0f, 0.0f ), 0.4f ).SetRelative() );
        seq2.AppendCallback(()=>
        {
            this.transform.localPosition = startPos;
        });
    }
}
