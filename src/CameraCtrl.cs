/*
 * Moves the camera in LateUpdate, either toward a followed object plus _offset or by a constant
 * drift, snapping or easing there, and can play a vertical bob tween. m_cameraStop freezes all of
 * that movement, and MoveUpDown restarts from the height recorded in Start.
 */
using UnityEngine;
using DG.Tweening;

public class CameraCtrl : MonoBehaviour
{
    public bool isFixMove = false;
    public Vector3 fixMoveSpeed = Vector3.zero;

    public GameObject _target; // カメラの追従対象

    public float updownTime = 4.0f;

    public float updownDir = 10.0f;  // 上下幅

    public bool _is_smooth;     // カメラの追従を滑らかにする　true:なめらか,false:そのまま

    public Vector3 _offset = new Vector3(0, 0, 0); // 追従対象からカメラの位置をどれだけずらすか

    // カメラ固定
    public bool m_cameraStop { get; set; }

    public void SetFixMove(bool _var)
    {
        isFixMove = _var;
    }

    public Vector3 GetFixMoveSpeed()
    {
        return fixMoveSpeed;
    }

    public void SetActive()
    {
        enabled = true;
        
    }

    public void SetDeactive()
    {
        enabled = false;
        
    }

    private float defaultPosY;

    void Start()
    {
        //もしターゲットのオブジェクトが見つからなかったらデバック
        if (!_target)
        {
            Debug.Log("カメラの追従対象が設定されていません");
        }

        defaultPosY = transform.position.y;
    }

    //カメラ移動はすべての移動が終わった後がベストらしい
    void LateUpdate()
    {
        if (m_cameraStop)
        {
            return;
        }
        //カメラ移動 (追従対象を探す→そこから現在地の差を求めている)
        Vector3 targetpos = transform.position;

        if (!isFixMove)
        {
            if (_target)
            {
                targetpos = _target.transform.position + _offset;
            }

        }
        else
        {
            // fixMoveSpeed is a per-frame step at 60 fps, scaled by deltaTime; (0.1, 0, 0) gives 6
            // units per second.
            targetpos = transform.position + fixMoveSpeed * 60.0f * Time.deltaTime;
        }


        if (_is_smooth) // 追従を滑らかにするかどうか
        {
            // A Lerp factor of 4 * deltaTime closes about 6.7% of the gap per frame at 60 fps.
            transform.position = Vector3.Lerp(transform.position, targetpos, 4 * Time.deltaTime);
        }
        else
        {
            transform.position = targetpos;
        }
    }

    public void MoveUpDown()
    {
        // Kills earlier tweens on this transform, including a previous bob since the sequence
        // targets transform, then restarts from defaultPosY; with updownTime 4 it rises updownDir
        // over 3.2 s and falls back over 0.8 s.
        gameObject.transform.DOKill(false);
        transform.position = new Vector3(transform.position.x, defaultPosY, transform.position.z);
        Sequence moveSeq = DOTween.Sequence().SetTarget(transform);
        moveSeq.Append(transform.DOMoveY(updownDir, updownTime * 0.8f).SetRelative().SetEase(Ease.Linear));
        moveSeq.Append(transform.DOMoveY(-updownDir, updownTime * 0.2f).SetRelative().SetEase(Ease.InCubic));
    }
}
