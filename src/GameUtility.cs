/*
 * Static helpers for a Unity game. They play DOTween effects on UI and scene objects: pop-in
 * scaling, fades, red flashes, camera shake and floating text. They build popups and item cards
 * from prefabs loaded through GameCommonManager's resource manager. They also run gameplay
 * routines, such as placing a held item beside the player, converting nearby meat and summoning
 * enemies around the player. Most methods build a Sequence and return at once, so the effect plays
 * out over later frames. Shared state is a static sprite cache keyed by resource ID, and a static
 * flag that keeps SetItem from starting a second placement coroutine while one runs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using Random = UnityEngine.Random;

//参照用ユーティリティクラス。使いたい時にこのクラスを呼び出すことで他のスクリプトにあるパブリック関数を呼び出すことが可能
public class GameUtility : MonoBehaviour
{
    /// <summary>
    /// Holds the sprites that UpdateHolyWeaponImage builds, keyed by resource ID. Being static, the
    /// cache is shared by every caller and outlives scene objects. Entries are only added here,
    /// never removed, so each ID is loaded and converted at most once.
    /// </summary>
    private static Dictionary<int, Sprite> imageCache = new Dictionary<int, Sprite>();

    /// <summary>
    /// Returns true when the object is missing, which is the opposite of "is set", and logs the
    /// type's full name. T is unconstrained, so the test is a plain reference comparison rather
    /// than UnityEngine.Object's overloaded ==. A destroyed Unity object that is still referenced
    /// therefore counts as set, and a value-type argument is never reported.
    /// </summary>
    public static bool NullCheck<T>(T _obj)
    {
        if (_obj == null)
        {
            Debug.Log(typeof(T).FullName + " がセットされていません");
            return true;
        }
        return false;
    }

    //あるオブジェクトから他のオブジェクトへの水平上の方向ベクトルを取得（ｙ座標は無視)
    public static Vector3 GetAngleVec(GameObject _from, GameObject _to)
    {
        // Both positions are flattened to y = 0, so height makes no difference. Example: from
        // (0,5,0) to (3,0,4) gives (0.6,0,0.8). When the two share x and z, Vector3.Normalize
        // returns the zero vector.
        Vector3 fromVec3 = new Vector3(_from.transform.position.x, 0, _from.transform.position.z);
        Vector3 toVec3 = new Vector3(_to.transform.position.x, 0, _to.transform.position.z);
        return (Vector3.Normalize(toVec3 - fromVec3));
    }

    public static int GetRandMinus()
    {
        // The int overload of Random.Range excludes its maximum, so it yields 0 or 1, and the
        // result is -1 or 1 with equal odds.
        return (Random.Range(0, 2) > 0) ? 1 : -1;
    }


    //スクリーン上の座標がボタンの上かどうかを調べる　ボタンは「Button」コンポーネントを持っているGameObjectにアタッチされている事
    public static bool IsUnderButton(Vector3 _pos)
    {
        // With no camera tagged MainCamera there is nothing to cast from, so the point counts as
        // not over a button.
        if (null == Camera.main)
        {
            return false;
        }

        Ray ray = Camera.main.ScreenPointToRay(_pos);
        // This is a physics raycast limited to 100 units, so a button is found only if its own
        // GameObject carries a 3D collider. GetComponent checks the collider's object, not its
        // parents.
        RaycastHit[] hits = Physics.RaycastAll(ray, 100);

        foreach (RaycastHit hit in hits)
        {
            GameObject obj = hit.collider.gameObject;

            if (obj.GetComponent<Button>())
            {
                return true;
            }
        }

        return false;
    }

    public static void ShakeCamera(float _time = 0.15f, float _shakePower = 0.4f)
    {
        // The camera comes from GameCommonManager rather than Camera.main, unlike the raycast
        // helpers above.
        Transform camera = GameCommonManager.GetInstance().GetMainCamera().transform;
        // The shake is tracked as an offset from where the camera stood at call time.
        Vector3 lastPos = camera.position;


        DG.Tweening.DOTween.Shake(() => camera.position,
          value =>
          {
              // Only the change since the previous shake value is added, not an absolute position.
              // Any other motion applied to the camera during the shake, such as following the
              // player, is kept. Vibrato is 20, randomness 90, and the shake fades out.
              Vector3 delta = value - lastPos;
              camera.position += delta;
              lastPos = value;
          }, _time, _shakePower, 20, 90, true);
    }

    /// <summary>
    ///  オブジェクトがカメラの画角内にあるかどうか
    /// </summary>
    public static bool IsInsideScreenCamera(Vector3 _pos)
    {
        // Viewport coordinates run from 0 to 1 across the view. The horizontal band is widened by
        // 0.1 on each side, while the vertical band is cut to 0.2–0.9. Example: (0.5, 0.95) is
        // rejected, and (1.05, 0.5) is accepted.
        Vector3 viewPos = Camera.main.WorldToViewportPoint(_pos);

        if (viewPos.x < -0.1f || viewPos.x > 1.1f || viewPos.y < 0.2f || viewPos.y > 0.9f)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 指定の対象の位置を原点にテキストを表示する
    /// </summary>
    public static void ShowTalkText(GameObject _target, string _str, float _time, float _scale = 1f, float moveYDir = 80f, int _type = 0, bool _isSetChild = true, bool _isQuick = false)
    {
        // Spawns a bare Text object at the first surface hit on the line from the camera to the
        // target. That surface may be the target's collider or something in front of it. The text
        // pops in, rises, holds and shrinks away.
        GameObject obj = new GameObject();
        Text uiText = obj.AddComponent<Text>();
        if (null == uiText)
        {
            return;
        }

        //カメラからレイを飛ばして手前に生成
        Ray ray = new Ray(GameCommonManager.GetInstance().GetMainCamera().gameObject.transform.position, _target.transform.position - GameCommonManager.GetInstance().GetMainCamera().gameObject.transform.position);
        RaycastHit hit;
        // If the ray hits nothing within 1000 units, the method returns before any text is set or
        // tween started.
        if (!Physics.Raycast(ray, out hit, 1000)) { return; }

        //3D位置をセット
        obj.transform.localScale = Vector3.zero;
        // The scale starts at zero, so the first tween grows the text from nothing.
        obj.transform.position = hit.point;

        // The pop-in takes 0.2 s, or 0.05 s when _isQuick is set.
        float popTime = 0.2f;
       if(_isQuick)
        {
            popTime = 0.05f;
        }

        uiText.text = _str;

        // Timeline: grow to _scale while moving moveYDir up in local Y (Join runs alongside the
        // Append) over popTime, wait _time, then shrink to zero in 0.1 s. Example with defaults
        // and _time 1: 0.2 + 1 + 0.1 = 1.3 s in total.
        Sequence seq = DOTween.Sequence();
        seq.Append(obj.transform.DOScale(_scale, popTime).SetEase(Ease.Linear));
        seq.Join(obj.transform.DOLocalMoveY(moveYDir, popTime).SetRelative());
        seq.Append(obj.transform.DOScale(0f, 0.1f).SetEase(Ease.Linear).SetDelay(_time));
        seq.Play();
    }

    /// <summary>
    /// Returns false for every _type.
    /// </summary>
    public static bool IsUsingShowText(int _type)
    {
        return false;
    }

    public static void CheckOutSide(GameObject _gameObject)
    {
    }

    public static void ShowRedAlert(GameObject _redPoly, bool _isSE = false)
    {
        // Two cycles, each of which fades the image's alpha to 0.2 over 0.5 s, holds 0.5 s, then
        // fades to 0 over 0.5 s, giving about 3 s in all. Unlike ShowRedFlash, this never
        // activates or hides the object, so the object must already be active.
        var redImage = _redPoly.GetComponent<Image>();
        var seq = DOTween.Sequence();
        for (int i = 0; i < 2; i++)
        {
            if (_isSE)
            {
                seq.AppendCallback(() =>
                {
                });
            }

            // ToAlpha tweens only the alpha channel through the getter and setter, so the image
            // keeps its red, green and blue.
            seq.Append(DOTween.ToAlpha(
                () => redImage.color,
                color => redImage.color = color,
                0.2f,
                0.5f
            ));
            seq.AppendInterval(0.5f);
            seq.Append(DOTween.ToAlpha(
                () => redImage.color,
                color => redImage.color = color,
                0f,
                0.5f
            ));
        }
    }

    /// <summary>
    /// Each cycle lasts four times _oneTime: fade to 0.2, hold, fade to 0, pause. The object is
    /// then deactivated. Example: _oneTime 0.25 with times 2 gives 2 s, then the object is hidden.
    /// With times 0 only the hide callback remains, so the object is switched off again right after
    /// it is activated.
    /// </summary>
    public static void ShowRedFlash( GameObject _redPoly, float _oneTime, int times = 2)
    {
        var redImage = _redPoly.GetComponent<Image>();
        _redPoly.SetActive(true);

        var seq = DOTween.Sequence();
        for (int i = 0; i < times; i++)
        {
            seq.Append(DOTween.ToAlpha(
                () => redImage.color,
                color => redImage.color = color,
                0.2f,
                _oneTime
            ));
            seq.AppendInterval(_oneTime);
            seq.Append(DOTween.ToAlpha(
                () => redImage.color,
                color => redImage.color = color,
                0f,
                _oneTime
            ));
            seq.AppendInterval(_oneTime);
        }

        seq.AppendCallback(() =>
        {
            _redPoly.SetActive(false);
        });
    }

    /// <summary>
    /// An instance coroutine that shows each string in turn at _obj. The extra 0.2 s matches
    /// ShowTalkText's default pop-in. It finally destroys the GameObject this component is on, so
    /// it must run on a GameUtility component whose host may be discarded.
    /// </summary>
    private IEnumerator ShowTextContinueCoroutine(GameObject _obj, float _margineTime, float _scale, float _moveYDir, params string[] strArray)
    {
        for (int i = 0; i < strArray.Length; i++)
        {
            ShowTalkText(_obj, strArray[i], _margineTime, _scale, _moveYDir, 0, true);
            yield return new WaitForSeconds(_margineTime + 0.2f);
        }
        Destroy(this.gameObject);
    }

    public static void Show3DArrow(Vector3 _pos, GameObject _arrow, bool _isFall = true, float _time = 0.3f)
    {
        // Only the x scale is read. The final callback restores all three axes to this value, so a
        // non-uniform arrow comes back uniform.
        float originScale = _arrow.transform.localScale.x;

        if (_isFall)
        {
            // In the fall variant the arrow starts 50 units above _pos. DOMoveY below targets
            // world Y = 3, not a height relative to _pos.
            _arrow.transform.position = new Vector3(_pos.x, _pos.y + 50, _pos.z);
        }

        _arrow.SetActive(true);

        Sequence seq = DOTween.Sequence();
        if (_isFall)
        {
            seq.Append(_arrow.transform.DOMoveY(3, _time).SetEase(Ease.Linear));
        }
        else
        {
            // In the pop variant the arrow shrinks to 0.01, sits 1 unit above _pos, and then grows
            // back to its original size.
            _arrow.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            _arrow.transform.position = new Vector3(_pos.x, _pos.y + 1, _pos.z);
            seq.Append(_arrow.transform.DOScale(originScale, _time).SetEase(Ease.Linear));
        }
        // The arrow spins three full turns in 0.5 s. FastBeyond360 is needed so that 1080° is not
        // reduced to no rotation. It then shrinks to zero and is hidden.
        seq.Append(_arrow.transform.DORotate(new Vector3(0, 360 * 3, 0), 0.5f, RotateMode.FastBeyond360));
        seq.Append(_arrow.transform.DOScale(0f, 0.2f));
        seq.AppendCallback(() => {
            _arrow.SetActive(false);
        });
        seq.AppendCallback(() => {
            // The scale is restored only after the arrow is hidden, so it never shows at full
            // size. The next call then reads the right originScale instead of 0.
            _arrow.transform.localScale = new Vector3(originScale, originScale, originScale);
        });
    }

    public static void BlowOff(GameObject _fromObj, GameObject _target, float _height, float _power)
    {
        //敵の吹っ飛び
        Vector3 addForcePower = GetAngleVec(_fromObj, _target) * _power;
        // The horizontal direction is scaled by _power, while the vertical part is replaced by
        // _height rather than scaled. Example: direction (0.6,0,0.8), power 10, height 5 gives
        // (6,5,8).
        addForcePower = new Vector3(addForcePower.x, _height, addForcePower.z);

        Rigidbody rigidbody = _target.GetComponent<Rigidbody>();
        // A target with no Rigidbody gets no force and no log line.
        if (!rigidbody)
        {
            return;
        }
        // Impulse applies the force as an instant change in momentum, so heavier bodies fly less
        // far.
        rigidbody.AddForce(addForcePower, ForceMode.Impulse);

        Debug.Log("吹き飛ばし！");
    }

    public static string[] SplitStrByCount(string str, int count)
    {
        List<string> ret = new List<string>();
        // num is the number of chunks, rounded up. Example: "abcdefg" with count 3 gives num = 3
        // and the chunks "abc", "def", "g". An empty string gives an empty array.
        int num = (int)Math.Ceiling((double)str.Length / count);
        for (int i = 0; i < num; i++)
        {
            int startIndex = count * i;
            if (str.Length <= startIndex)
            {
                break;
            }
            // Only the last chunk can be shorter than count, so it takes the rest of the string.
            if (str.Length < (startIndex + count))
            {
                ret.Add(str.Substring(startIndex));
            }
            else
            {
                ret.Add(str.Substring(startIndex, count));
            }
        }
        return ret.ToArray();
    }

    public static void SetButtonActive(Button _btn, float _defaultScale = 1f)
    {
        // The button becomes interactable even when it has no CanvasGroup. In that case there is
        // no fade and no bounce either.
        _btn.interactable = true;
        CanvasGroup canvas = _btn.GetComponent<CanvasGroup>();
        if (!canvas)
        {
            return;
        }
        canvas.DOFade(1.0f, 0.1f);

        Sequence seq = DOTween.Sequence();
        // The bounce goes to 1.2 times _defaultScale in 0.2 s, then settles back in 0.1 s.
        seq.Append(_btn.transform.DOScale(_defaultScale * 1.2f, 0.2f));
        seq.Append(_btn.transform.DOScale(_defaultScale, 0.1f));
    }

    public static void SetButtonDeActive(Button _btn)
    {
        // The button is greyed to half opacity through its CanvasGroup, which must be present.
        // There is no scale effect.
        _btn.interactable = false;
        CanvasGroup canvas = _btn.GetComponent<CanvasGroup>();
        canvas.DOFade(0.5f, 0.1f);
    }

    /// <summary>
    /// _defaultScale 0 means "use the current x scale". That is read before the scale is set to
    /// _startScale below, so the original size is the target. The grow takes _time and the settle
    /// takes half as long. Left out, it is 1, so a button that Shun shrank to 0 comes back.
    /// </summary>
    public static void Boyon(GameObject _obj, float _time, float _bigScaleRate = 1.2f, float _startScale = 1f, float delay = 0f, float _defaultScale = 1f)
    {
        float defaultScale = 0f;
        if (_defaultScale == 0f)
        {
            defaultScale = _obj.transform.localScale.x;
        }
        else
        {
            defaultScale = _defaultScale;
        }


        Sequence seq = DOTween.Sequence();
        // The start scale is set at once, before the delay, while the object may still be
        // inactive. The object is switched on only after the delay, so it appears already at
        // _startScale. Example from SetItemCol, Boyon(x, 0.5, 1.2, 0.1, 0.5, 0): read the current
        // scale s, set 0.1, wait 0.5 s, show, grow to 1.2·s, then settle to s.
        _obj.transform.localScale = new Vector3(_startScale, _startScale, _startScale);
        seq.AppendInterval(delay);
        seq.AppendCallback(() =>
         {
             _obj.SetActive(true);
         });

        //最初は一気に大きくして
        seq.Append(_obj.transform.DOScale(defaultScale * _bigScaleRate, _time));
        //ゆっくり戻していく
        seq.Append(_obj.transform.DOScale(defaultScale, _time / 2));
    }

    /// <summary>
    /// _targetObjがサイズ0になったら
    /// </summary>
    public static void Shun(GameObject _targetObj, float _time = 0.2f, float _endSize = 0f, bool _dontDestroy = true)
    {
        // With the default _dontDestroy the object is only deactivated, even when _endSize is not
        // zero. It keeps the shrunken scale, so showing it again needs a scale reset, as Boyon
        // does.
        Sequence seq = DOTween.Sequence();
        seq.Append(_targetObj.transform.DOScale(_endSize, _time));
        if (!_dontDestroy)
        {
            seq.AppendCallback(() =>
            {
                Destroy(_targetObj);
            });
        }
        else
        {
            seq.AppendCallback(() =>
            {
                _targetObj.SetActive(false);
            });
        }
    }

    public static void FadeOutInSprite(SpriteRenderer _sprite, float _time, bool _isIn)
    {
        // The fade starts from the sprite's current alpha and goes to 1 or 0. It never touches the
        // active state.
        DOTween.ToAlpha(
            () => _sprite.color,
            color => _sprite.color = color,
            _isIn ? 1f : 0f,
            _time
        );
    }

    public static void FadeOutInImage(GameObject _imageObj, float _time, bool _isIn, float _startOffset = 0f,float _fade=0.5f)
    {
        Image image = _imageObj.GetComponent<Image>();

        
        // The start alpha is forced first: 0 for a fade-in, or _fade for a fade-out. The tween
        // therefore runs from a fixed value whatever the current alpha is, and _fade is the
        // visible level. Example: ShowBlackBG's default call fades from 0 to 0.5 over 0.2 s after
        // _delay.
        image.color = new Color(image.color.r, image.color.g, image.color.b, _isIn ? 0f : _fade);
        // The object is activated in both directions, so a fade-out also shows the image at alpha
        // _fade before it fades.
        _imageObj.SetActive(true);
        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(_startOffset);
        seq.Append(DOTween.ToAlpha(
              () => image.color,
              color => image.color = color,
              _isIn ? _fade: 0f,
              _time
          ).SetEase(Ease.Linear));
        // Only a fade-out hides the object at the end, after the tween and the _startOffset wait.
        if (!_isIn)
        {
            seq.AppendCallback(() =>
            {
                _imageObj.SetActive(false);
            });
        }
    }

    public static void FadeOutInObject(GameObject _obj, float _time, bool _isIn)
    {
        // Renderer.material gives this renderer its own material instance, so the fade does not
        // change other objects that share the material asset.
        Material mat = _obj.transform.GetComponent<Renderer>().material;

        if (null == mat)
        {
            return;
        }

        DOTween.ToAlpha(
           () => mat.color,
           color => mat.color = color,
           _isIn ? 1f : 0f,
           _time
       );
    }

    public static Vector2 GetScreenPos(Vector3 _position, Canvas canvas, Vector3 _offset)
    {
        //スクリーン座標に変換
        Vector2 _temp = RectTransformUtility.WorldToScreenPoint(Camera.main, (_position + _offset));

        //スクリーン座標からCanvas内のローカル座標に変換
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), _temp, Camera.main, out _temp);

        return _temp;
    }


    public static void ShowCanvasObjAndFadeOut(GameObject _obj, float _time, string _id)
    {
        CanvasGroup canvasG = _obj.GetComponent<CanvasGroup>();

        // All tweens registered under this id are killed first, so a repeated call restarts the
        // display instead of stacking fades. Each is cast to Sequence, which matches what this
        // method registers. TweensById returns null when none exist.
        List<Tween> tweenList = DOTween.TweensById(_id);
        if (null != tweenList)
        {
            foreach (Sequence tween in tweenList)
            {
                tween.Kill();
            }
        }

        Sequence anim = DOTween.Sequence();
        anim.SetId(_id);
        // Timeline: fade in over 0.2 s, hold for _time, then fade out over 0.2 s. Only the
        // CanvasGroup alpha changes, and the object stays active.
        anim.Append(canvasG.DOFade(1f, 0.2f).SetEase(Ease.Linear));
        anim.AppendInterval(_time);
        anim.Append(canvasG.DOFade(0f, 0.2f).SetEase(Ease.Linear));
    }

    public static float Cross2D(Vector2 a, Vector2 b)
    {
        // This is the z part of the 3D cross product. It is positive when b lies counterclockwise
        // from a. Example: a = (1,0), b = (0,1) gives 1; swapped, it gives -1; parallel vectors
        // give 0.
        return a.x * b.y - a.y * b.x;
    }

    /// <summary>
    /// The target is clamped so that its X range widens with distance in front of a tilted camera
    /// and its Z range follows the camera. Y passes through unchanged.
    /// </summary>
    public static Vector3 CalcInsidePos(Vector3 _targetPos, Camera _camera, Vector3 _moveRimit_min, Vector3 _moveRimit_max)
    {
        //カメラのｚ値
        float cameraZ = _camera.transform.position.z;

        //カメラの奥行きとz値を元に移動制限にオフセットを加える値
        float offsetZ = (90 - _camera.transform.localEulerAngles.x) * (_targetPos.z - cameraZ) * 0.004f;

        //X座標はオフセット分を加える
        //Ｚ座標は常に制限値の中央となるようにカメラの位置を加味して制限をかける

        return new Vector3(GetInSidePos(_targetPos.x, _moveRimit_min.x - offsetZ, _moveRimit_max.x + offsetZ), _targetPos.y, GetInSidePos(_targetPos.z, _moveRimit_min.z + cameraZ, _moveRimit_max.z + cameraZ));
    }

    /// <summary>
    /// 範囲内に収まる値を返す
    /// </summary>
    private static float GetInSidePos(float now, float min, float max)
    {
        // This gives the same result as Mathf.Clamp(now, min, max): the bounds are tested in the
        // same order.
        float ret = now;

        if (now < min)
        {
            ret = min;
        }
        else if (max < now)
        {
            ret = max;
        }

        return ret;
    }

    public static void ShowPopup(string _str, string _title = "", UnityAction _eventA = null, UnityAction _eventB = null, bool _isOneBtn = true, Vector3? _position = null)
    {
        // The one-button and two-button layouts are separate prefabs. _isOneBtn is also passed to
        // Popup so that it knows which layout it has.
        GameObject popup;
        if (_isOneBtn)
        {
            popup = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/GeneralPopup_oneBtn");
        }
        else
        {
            popup = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/GeneralPopup");
        }

        GameObject popupObj = Instantiate(popup);
        // SetParent keeps the world transform by default, so the next three lines reset rotation
        // and position to the canvas centre and copy the prefab's own scale.
        popupObj.transform.SetParent(GameCommonManager.GetInstance().m_mainCanvas.transform);
        popupObj.transform.localEulerAngles = Vector3.zero;
        popupObj.transform.localPosition = Vector3.zero;
        popupObj.transform.localScale = popup.transform.localScale;

        Popup _popup = popupObj.gameObject.GetComponent<Popup>();
        // The fixed arguments 0, 0 and -1 give the popup no timed close, no offset and no reserved
        // screen slot. A -1 slot is also what DestroyAllPopup skips when it releases slots.
        _popup.ShowPopup(_str, _title, _eventA, _eventB, _isOneBtn, 0f, 0f, -1, _position, true);
    }

    public static GameObject ShowPopupByName(string _resName, string _str, string _title, UnityAction _eventA, UnityAction _eventB, Vector3? _position = null, GameCommonManager.ID_BLOCK_BG _setBGID = GameCommonManager.ID_BLOCK_BG.NONE)
    {
        GameObject popup;
        // Any prefab path works here, but it must carry a Popup component. Popup runs in
        // one-button mode, and the block-background ID is applied after it is shown.
        popup = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(_resName);

        GameObject popupObj = Instantiate(popup);
        popupObj.transform.SetParent(GameCommonManager.GetInstance().m_mainCanvas.transform);
        popupObj.transform.localEulerAngles = Vector3.zero;
        popupObj.transform.localPosition = Vector3.zero;
        popupObj.transform.localScale = popup.transform.localScale;

        Popup _popup = popupObj.gameObject.GetComponent<Popup>();
        _popup.ShowPopup(_str, _title, _eventA, _eventB, true, 0f, 0f, -1, _position, true);

        _popup.SetBG(_setBGID);
        return popupObj;
    }


    public static GameObject ShowPopupNoneBtn(string _str, Vector2 _localPos, float _time = 0, float _offset = 0, int _posID = -1, int _colorIdx = 0)
    {
        GameObject popup;
        // _colorIdx selects from three prefab variants, 0, 1 or 2. Any other value returns null
        // without creating anything.
        if (_colorIdx == 1)
        {
            popup = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/GeneralPopup_noBtn_Red");
        }
        else if (_colorIdx == 0)
        {
            popup = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/GeneralPopup_noBtn");
        }
        else if (_colorIdx == 2)
        {
            popup = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/GeneralPopup_noBtn_big");
        }
        else
        {
            return null;
        }



        GameObject popupObj = Instantiate(popup);
        popupObj.transform.SetParent(GameCommonManager.GetInstance().m_mainCanvas.transform);
        popupObj.transform.localEulerAngles = Vector3.zero;
        // Unlike ShowPopup, the popup sits at the given canvas-local point, with z set to 0.
        popupObj.transform.localPosition = new Vector3(_localPos.x, _localPos.y, 0);
        popupObj.transform.localScale = popup.transform.localScale;

        Popup _popup = popupObj.gameObject.GetComponent<Popup>();
        // _posID is stored on the Popup so that DestroyAllPopup can release the screen slot it
        // occupies.
        _popup.ShowPopup(_str, "", null, null, true, _time, _offset, _posID);
        return _popup.gameObject;
    }

    public static void ShowPopupNoneBtnAtConstPos(int _constID, string _str, float _time = 3f, float _offset = 0, int _colorIdx = 0,string _flgKey="")
    {
        // A non-empty _flgKey acts as a gate: when FlgManager.InputFlg returns false, nothing is
        // shown.
        if(!string.IsNullOrEmpty(_flgKey) && !FlgManager.InputFlg(_flgKey))
        {
            return;
        }

        ConstPosManager _constPosCol = GameCommonManager.GetInstance().m_constPosManager;
        // A slot holds one popup at a time. A request for a busy slot is logged and dropped, not
        // queued.
        if (!_constPosCol.IsEmptyID(_constID))
        {
            Debug.Log("使用中のconst id でした" + _constID);
            return;
        }

        Vector3 _localPos = _constPosCol.GetLocalPos(_constID);
        Vector2 _setPos = new Vector2(_localPos.x, _localPos.y);
        GameObject _obj = ShowPopupNoneBtn(_str, _setPos, _time, _offset, _constID, _colorIdx);
        // The slot is reserved for _time + _offset seconds. Example: the defaults reserve it for 3
        // s.
        _constPosCol.SetUsing(_obj, _constID, _time + _offset);
    }

    public static void ShowQuitGamePopup(UnityAction _event)
    {
        // Two-button popup: the first action resumes the game and then quits the application. The
        // second runs the caller's _event, which is usually the cancel path.
        ShowPopup(SearchNormalText(109), string.Empty, () =>
         {
             //ゲーム終了
             Debug.Log("ゲーム終了");
             GameCommonManager.GetInstance().Resume();
             Application.Quit();
         },
             _event,
             false
         );
    }

    public static void ShowBackHomePopup(UnityAction _event)
    {
        // On confirm the steps run in order: the game is marked over, every enemy is cleared, the
        // game-over layer's home button handler runs, and the first BGM track starts.
        ShowPopup(SearchNormalText(99), string.Empty, () =>
        {
            //ゲーム終了
            GameCommonManager.GetInstance().SetGameOver();
            GameCommonManager.GetInstance().m_enemyManager.ClearAllEnemy();
            GameCommonManager.GetInstance().m_gameOverLayer.GetComponent<GameOverScene>().OnClick_home();
            GameCommonManager.GetInstance().m_audioManager.PlayBGM(AudioManager.ID_BGM.BGM1, 1, 0.3f);
        },
            _event,
            false
        );
    }

    public static bool UpdateItemTexAndName(GameObject _itemObj, Item _itemInfo, Text _text_name = null, Text _text_level = null, Image _image = null, bool _showQuestion = false)
    {
        //名前・level表記を更新
        Text _name = _text_name ? _text_name : _itemObj.transform.Find("Text_name").GetComponent<Text>();
        Text _lv = _text_level ? _text_level : _itemObj.transform.Find("Text_level").GetComponent<Text>();

        // In question mode only the name is hidden; the level is still shown.
        _name.text = _showQuestion ? "???" : _itemInfo.m_name;
        _lv.text = "Lv." + _itemInfo.m_level.ToString();

        //アイコンがある場合は取得できたら表示しておく
        Image _icon = _image ? _image : _itemObj.transform.Find("Image").GetComponent<Image>();
        if (_showQuestion)
        {
            _icon.gameObject.SetActive(false);
            // The Question child is optional. This method turns it on but never off;
            // ResetItemTexAndName does that.
            Transform _questionMark = _itemObj.transform.Find("Question");
            if (_questionMark)
            {
                _questionMark.gameObject.SetActive(true);
            }
        }
        else
        {
            _icon.gameObject.SetActive(true);
            Texture2D _itemTexture = GameCommonManager.GetInstance().m_resManager.GetResource<Texture2D>(_itemInfo.m_texPath);
            // A missing texture hides the icon and returns false. This is the only case that
            // returns false.
            if (null == _itemTexture)
            {
                _icon.gameObject.SetActive(false);
                return false;
            }
            // A fresh Sprite covers the whole texture, with its pivot at the bottom-left corner.
            _icon.sprite = Sprite.Create(_itemTexture, new Rect(0, 0, _itemTexture.width, _itemTexture.height), Vector2.zero);
        }

        return true;
    }

    /// <summary>
    /// Itemリスト用
    /// </summary>
    public static void UpdateItemTexAndName(ItemUIInfo _itemUIInfo, Item _itemInfo, bool _showQuestion = false, bool _withFade=false)
    {
        //名前・level表記を更新
        Text _name = _itemUIInfo.m_itemNameText;
        // This overload uses the references stored in ItemUIInfo instead of searching by child
        // name. It has no check for a missing texture.
        Text _lv = _itemUIInfo.m_lvText;

        _name.text = _showQuestion ? "???" : _itemInfo.m_name;
        _lv.text = "Lv." + _itemInfo.m_level.ToString();

        //アイコンがある場合は取得できたら表示しておく
        Image _icon = _itemUIInfo.m_image;
        if (_showQuestion)
        {
            _icon.gameObject.SetActive(false);
            GameObject _questionMark = _itemUIInfo.m_questionMark;
            if (_questionMark)
            {
                _questionMark.gameObject.SetActive(true);
            }
        }
        else
        {
            // With fading, the icon is made active at alpha 0 and brightens to full opacity over 1
            // s after a 1 s delay. The sprite below is set while the icon is still transparent.
            if(_withFade)
            {
                FadeOutInImage(_icon.gameObject, 1f, true, 1f, 1f);
                
            }
            else
            {
                _icon.gameObject.SetActive(true);
            }
          
            Texture2D _itemTexture = GameCommonManager.GetInstance().m_resManager.GetResource<Texture2D>(_itemInfo.m_texPath);
            _icon.sprite = Sprite.Create(_itemTexture, new Rect(0, 0, _itemTexture.width, _itemTexture.height), Vector2.zero);
        }
    }

    public static void UpdateItemTex(GameObject _itemObj, Item _itemInfo, Image _image = null)
    {
        //アイコンがある場合は取得できたら表示しておく
        Image _icon = _image ? _image : _itemObj.transform.Find("Image").GetComponent<Image>();

        Texture2D _itemTexture = GameCommonManager.GetInstance().m_resManager.GetResource<Texture2D>(_itemInfo.m_texPath);
        _icon.sprite = Sprite.Create(_itemTexture, new Rect(0, 0, _itemTexture.width, _itemTexture.height), Vector2.zero);
    }

    public static void UpdateHolyWeaponImage(int _holyResID, Image _image)
    {
        // A cached sprite is reused so that the same texture is not loaded and wrapped again.
        if(imageCache.ContainsKey(_holyResID))
        {
            _image.sprite = imageCache[_holyResID];
            Debug.Log("イメージのキャッシュがあったのでそれを使いました " + _holyResID);
            return;
        }
        // The resource name ends in the ID wrapped in parentheses, from CreateNumStr type 1.
        // Example: ID 5 ends in "(5)".
        string _path = "Texture/sword/Series000/Sword_016 " + CreateNumStr(_holyResID, 1);
        Texture2D _itemTexture = GameCommonManager.GetInstance().m_resManager.GetResource<Texture2D>(_path);
        // A missing texture is not cached, so a later call with the same ID tries the load again.
        if(null == _itemTexture)
        {
            Debug.Log("聖剣テクスチャが無かった" + _holyResID);
            return;
        }

        Sprite _tempSprite = Sprite.Create(_itemTexture, new Rect(0, 0, _itemTexture.width, _itemTexture.height), Vector2.zero);
        _image.sprite = _tempSprite;

        // Add runs only when ContainsKey was false above, so no duplicate key can reach it.
        imageCache.Add(_holyResID, _tempSprite);
    }

    public static void ChangeTexture( Image _image, Texture2D _texture)
    {
        _image.sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), Vector2.zero);
    }

    public static void ResetItemTexAndName(GameObject _itemObj)
    {
        // GetComponentsInChildren skips inactive objects by default, so text on hidden children
        // keeps its content.
        Text[] _list = _itemObj.GetComponentsInChildren<Text>();
        foreach (Text _name in _list)
        {
            _name.text = string.Empty;
        }

        Image _icon = _itemObj.transform.Find("Image").GetComponent<Image>();
        // The icon is set to the empty-slot background texture, and the question mark is hidden.
        Texture2D _itemTexture = GameCommonManager.GetInstance().m_resManager.GetResource<Texture2D>("Texture/item_bg");
        _icon.sprite = Sprite.Create(_itemTexture, new Rect(0, 0, _itemTexture.width, _itemTexture.height), Vector2.zero);
        Transform _questionMark = _itemObj.transform.Find("Question");
        if (_questionMark)
        {
            _questionMark.gameObject.SetActive(false);
        }
    }

    public static void Show3DText(string _str, Vector3 _pos, float _time, PopText.POPTEXT_TYPE _type, Color? _color = null, float _endAlpha = 1f, bool _rand = true, int _fontSize = 100, Transform _parent = null)
    {
        var resources = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/TextMeshPro");
        var instance = Instantiate(resources);
        var textMesh = instance.GetComponent<TMPro.TextMeshPro>();
        textMesh.fontSize = _fontSize;
        textMesh.text = _str;
        // PopText.Show positions and animates the text. The parent is set afterwards, and
        // SetParent keeps the world position.
        instance.GetComponent<PopText>().Show(_pos, _time, _type, _rand , _color, _endAlpha);

        if(null != _parent)
        {
            instance.transform.SetParent(_parent);
        }

        // A sorting order of 100 draws this text above renderers left at the default order.
        instance.gameObject.GetComponent<MeshRenderer>().sortingOrder = 100;
    }

    /// <summary>
    /// True while a placement coroutine is in its guarded part. SetItem refuses to start another
    /// while it is set.
    /// </summary>
    private static bool s_setting_item = false;
    //アイテムのセット
    public static IEnumerator SetItemCol(Item _item, bool _setCircleGage = true)
    {
        // The flag is raised before the wait, so a second SetItem during that wait is rejected.
        s_setting_item = true;

        //PlayerがAction出来る状態になるまで待つ
        while (!GameCommonManager.GetInstance().GetPlayer().CanAttackState())
        {
            // The coroutine polls once per frame until the player may attack. The placement
            // position is read only afterwards.
            yield return null;
        }

        var pos = GameCommonManager.GetInstance().GetPlayer().transform.position;
        // The world copy is spawned at the player's position on the player's current island.
        var instance = GameCommonManager.GetInstance().m_ItemPopManager.PopObj(GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland(), _item.GetItemType(), _item.m_weaponType, false, false, null, pos, true, false, -1);

        // It stays hidden until Boyon's 0.5 s delay switches it on.
        instance.SetActive(false);

        Item setItem = instance.GetComponent<Item>();
        // Clone carries the held item's data onto the spawned copy, because the held item is
        // deleted below.
        setItem.Clone(_item);
        //アイテムが見えなくなるので投げ終わるまでは当たり判定を消しておく
        setItem.m_canGet = false;

        //どの場所にセットされたか情報を更新
        setItem.m_islandID = GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland().m_islandInfo.m_isLandID;

        CharaBase _setPlayer = GameCommonManager.GetInstance().GetPlayer();

        Sequence seq = DOTween.Sequence();

        //設置場所近くに肉が存在したら肉へプレイヤーを向ける
        List<Item> meatsList = null;

        Item.TYPE_ITEM itemType = _item.GetItemType();
        // The WARA branch turns the player toward a meat found nearby (range 20 is passed to
        // SearchNearItem) and then throws the item. Other types are set down at the player's feet
        // without a throw.
        if (itemType == Item.TYPE_ITEM.WARA)
        {
            var _worldList = GameCommonManager.GetInstance().m_itemManager.GetWorldItemList();
            meatsList = _worldList.FindAll((Item a) => { return a.GetItemType() == Item.TYPE_ITEM.MEAT; }); ;
            Item _nearItem = GameCommonManager.GetInstance().m_itemManager.SearchNearItem(_setPlayer.transform.position, Item.TYPE_ITEM.MEAT, 20.0f, meatsList);
            if (null != _nearItem)
            {
                // The sequence waits the same 0.1 s as the turn, so the throw starts once the
                // player faces the meat.
                RotateSlow(_setPlayer.gameObject, _nearItem.gameObject, 0.1f);
                seq.AppendInterval(0.1f);
            }

            seq.AppendCallback(() => {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.KASAKASA, 1f, 1.0f);
                _setPlayer.Anim_throw();
                Vector3 _dir = _setPlayer.transform.forward * 3;
                _dir = new Vector3(_dir.x, 1.5f, _dir.z);
                instance.transform.position = _setPlayer.transform.position;

                // The jump lands 3 units ahead and 1.5 up, with jump power 5, one bounce and 0.7 s
                // duration. Its 0.4 s delay brings the start close to the 0.5 s mark when Boyon
                // makes the item visible.
                instance.transform.DOJump(_setPlayer.transform.position + _dir, 5f, 1, 0.7f).SetEase(Ease.Linear).SetDelay(0.4f);
            });
            seq.AppendInterval(0.3f);
        }
        else
        {
            _setPlayer.Anim_craft_sitting();
            // A non-thrown item appears just in front of the player, 0.1 units forward and 0.5 up,
            // with no travel.
            Vector3 _dir = _setPlayer.transform.forward * 0.1f;
            _dir = new Vector3(_dir.x, 0.5f, _dir.z);
            instance.transform.position = _setPlayer.transform.position + _dir;
        }

        //ポップな演出を入れる
        Boyon(instance, 0.5f, 1.2f, 0.1f, 0.5f, 0);

        // The held item is removed at once. The world copy already holds its data through Clone.
        GameCommonManager.GetInstance().m_itemManager.DeleteHaveItem(_item);

        //設置演出入れる
        seq.AppendInterval(1.0f);
        // This runs 1 s after the sequence starts, or after the turn and throw intervals for WARA.
        // _showCircle is the gauge length and defaults to 3 s for types that are not handled
        // below.
        seq.AppendCallback(() => {
            setItem.m_activePotential = true;
            float _showCircle = 3f;

            switch (setItem.GetItemType())
            {
                // The mushroom potential sets the duration at 1.5 s per unit. Example: potential 4
                // gives a 6 s effect, one enemy every 1.5 s, and the item is deleted at 6 s. A
                // potential of 0 summons no one.
                case Item.TYPE_ITEM.MUSHROOM_COMEON:

                    //どれくらい取れたかを取得
                    int _getNum = MushroomManager.GetPotential(setItem);

                    //キノコ演出処理
                    _showCircle = 1.5f * _getNum;
                    EffectManager.PlayEffectNew(setItem.gameObject, EffectManager.PARTICLE.MUSHROOM_MISC,
                        _scaleVec: new Vector3(2f, 2f, 2f), _destroyTime: _showCircle);
                    // Removing the Rigidbody keeps the placed item fixed in place during the
                    // effect.
                    Destroy(setItem.GetComponent<Rigidbody>());
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.WIND, 1f, 0.5f);

                    CallEnemiesSeqByNum(_showCircle, _getNum);
                    ShowFlavorText(SearchNormalText(124),1.5f);

                    Sequence mushroomSeq = DOTween.Sequence();
                    mushroomSeq.AppendInterval(_showCircle);
                    mushroomSeq.AppendCallback(() => {
                        GameCommonManager.GetInstance().m_itemManager.DeleteWorldItem(setItem, true);
                    });

                    break;

                case Item.TYPE_ITEM.PITFALLS:

                    //どれくらい取れたかを取得
                    int _potential = MushroomManager.GetPotential(setItem);

                    // A pitfall gets a 30 s gauge and shows its potential on the item's score
                    // text.
                    _showCircle = 30f;
                    Destroy(setItem.GetComponent<Rigidbody>());
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.DON, 1f, 0.5f);
                    setItem.m_scoreUIText.text = _potential.ToString();
                    break;

                case Item.TYPE_ITEM.FIRE_PLACE:
                    // A fire place gets a 20 s gauge and resets the tired gauge and the player's
                    // TRD to zero. A healing effect follows on the player 0.5 s later.
                    _showCircle = 20f;
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.DON, 1f, 0.5f);

                    //設置したらTRDは0になる
                    GameCommonManager.GetInstance().m_gageManager.GetTiredGage().SetGageRate(0f);
                    GameCommonManager.GetInstance().GetPlayer().status.TRD = 0f;
                    Sequence fireSeq = DOTween.Sequence();
                    fireSeq.AppendInterval(0.5f);
                    fireSeq.AppendCallback(() => {
                        EffectManager.PlayCureEffect(GameCommonManager.GetInstance().GetPlayer().gameObject, EffectManager.PARTICLE.HOLY_LIGHT_UPDOWN);
                    });

                    break;

                case Item.TYPE_ITEM.WARA:

                    //回りにあるお肉を集める
                    var _worldList = GameCommonManager.GetInstance().m_itemManager.GetWorldItemList();
                    // The meat list is gathered again here because meats may have changed since
                    // the throw started.
                    meatsList = _worldList.FindAll((Item a) => { return a.GetItemType() == Item.TYPE_ITEM.MEAT; });

                    //キノコ演出処理
                    _showCircle = 3f;
                    EffectManager.PlayEffectNew(setItem.gameObject, EffectManager.PARTICLE.MUSHROOM_MISC,
                        _scaleVec: new Vector3(2f, 2f, 2f), _destroyTime: _showCircle);
                    Destroy(setItem.GetComponent<Rigidbody>());

                    Sequence getNearSeq = DOTween.Sequence();
                    getNearSeq.AppendInterval(1f);
                    // Each meat with a squared distance under 24 (about 4.9 units) becomes home
                    // meat, one every 0.2 s after a 1 s wait. Example: three such meats convert at
                    // 1.2, 1.4 and 1.6 s. Each callback captures its own meat, because C# gives
                    // every foreach iteration a fresh variable.
                    foreach (Item meat in meatsList)
                    {
                        float dist = (setItem.transform.position - meat.transform.position).sqrMagnitude;
                        if (dist < 24f)
                        {
                            Debug.Log("近くに肉あった！" + meat);
                            getNearSeq.AppendInterval(0.2f);
                            getNearSeq.AppendCallback(() => {
                                Vector3 meatPos = meat.transform.position;
                                GameCommonManager.GetInstance().m_itemManager.DeleteWorldItem(meat, true);
                                GameObject homeMeat = GameCommonManager.GetInstance().m_ItemPopManager.PopObj(GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland(), Item.TYPE_ITEM.HOME_MEATS, Item.TYPE_WEAPON.NONE, true, false, null, meatPos, true, true, -1);

                                Sequence meatSeq = DOTween.Sequence();
                                // The target scales are computed inside the callback, so they use
                                // the new object's spawn scale: a 1.3× bounce and back.
                                meatSeq.Append(homeMeat.transform.DOScale(homeMeat.transform.localScale * 1.3f, 0.2f));
                                meatSeq.Append(homeMeat.transform.DOScale(homeMeat.transform.localScale * 1f, 0.2f));

                                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.SHUUUUN, 1f, 0.5f);
                            });
                        }
                    }

                    break;


            }

          
            // The gauge is parented to the placed item, placed 0.5 up and 1 forward in world
            // space, and given _showCircle as its maximum. It is stored on the item as
            // m_remainTimeGage.
            if (_setCircleGage )
            {
                GameObject _circleObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/CircleGageObj");
                GameObject _circleClone = Instantiate(_circleObj, Vector3.zero, Quaternion.identity);
                _circleClone.transform.SetParent(instance.transform);
                _circleClone.transform.localRotation = _circleObj.transform.localRotation;
                _circleClone.transform.position = setItem.transform.position + new Vector3(0, 0.5f, 1f);
                setItem.transform.localEulerAngles = new Vector3(0, 0, 0);
                _circleClone.SetActive(true);

                CircleGage circle = _circleClone.GetComponent<CircleGage>();
                circle.SetMax(_showCircle);

                setItem.m_remainTimeGage = circle;
            }

        });

        //適当に待つ
        yield return new WaitForSeconds(1f);
        // The flag clears 1 s after the player became ready. For WARA that is before the delayed
        // placement callback has run.
        s_setting_item = false;

        yield break;
    }

    public static bool SetItem(Item _item, bool _setCircleGage = true)
    {
        // ReferenceEquals is a pure reference check, so a destroyed Item that is still referenced
        // passes here.
        if (System.Object.ReferenceEquals(null, _item))
        {
            return false;
        }
        if (s_setting_item)
        {
            return false;
        }

        if (WarpSystem.s_isMoving)
        {
            return false;
        }

        // A return of true means the coroutine was started on GameCommonManager, not that
        // placement has finished.
        GameCommonManager.GetInstance().StartCoroutine(SetItemCol(_item, _setCircleGage));
        return true;
    }

    public static void SetItem(Item.TYPE_ITEM _itemType, bool _setCircleGage = true)
    {
        ItemManager _itemManager = GameCommonManager.GetInstance().m_itemManager;
        // If the player holds no item of this type, the lookup presumably yields null, and SetItem
        // then returns false, which is discarded here.
        Item _targetItem = _itemManager.GetItemByType(_itemType);
        SetItem(_targetItem, _setCircleGage);
    }

    //アイテムをゲット演出
    public static void SetItemCardInWorld(Item _item, Vector3 _pos)
    {
        GameObject canvasPrefab;
        // Item types are tested as bit flags. Any bit shared with FOOD chooses the food card and
        // growth sound.
        bool isFood = (0 != ((int)_item.GetItemType() & (int)Item.TYPE_ITEM.FOOD));
        if (isFood)
        {
            canvasPrefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/ItemNodeCanvasFood");
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.HI_GROWUP, 1f, 0.5f);
        }
        else
        {
            canvasPrefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/ItemNodeCanvas");
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.ITEM_GET, 1f, 0.5f);
        }
        // The prefab check comes after the sound has played, so a missing card still makes a
        // sound.
        if (null == canvasPrefab)
        {
            return;
        }

        GameObject itemNode = Instantiate(canvasPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        itemNode.transform.localRotation = canvasPrefab.transform.localRotation;
        itemNode.transform.localScale = canvasPrefab.transform.localScale;
        // The card floats 3 units above and 1 unit in front of _pos.
        itemNode.transform.position = new Vector3(_pos.x, _pos.y + 3f, _pos.z + 1f);
        GameUtility.UpdateItemTex(itemNode, _item);

        CanvasGroup cvs = itemNode.GetComponent<CanvasGroup>();
        cvs.alpha = 0;
        itemNode.SetActive(true);
        cvs.DOFade(1f, 0.2f);

        if (_item.IsRare())
        {
            Transform mark = itemNode.transform.Find("RareMark");
            if (null != mark)
            {
                mark.gameObject.SetActive(true);
            }
        }

        // Timeline: fade in over 0.2 s, start fading out at 0.4 s, and destroy the card at 0.6 s.
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.4f);
        seq.AppendCallback(() => {
            cvs.DOFade(0f, 0.2f);
        });
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() => {
            Destroy(itemNode);
        });
    }

    /// <summary>
    /// Weighted random index. Example: weights [10,30,60] have a sum of 100, and a roll of 0–9
    /// gives 0, 10–39 gives 1, and 40–99 gives 2. Zero weights are never picked. An empty or
    /// all-zero list rolls 0, matches nothing and returns 0.
    /// </summary>
    public static int GetProbIdx(List<int> _probList)
    {
        //計算用
        int sumNum = 0;
        foreach (int probNum in _probList)
        {
            sumNum += probNum;
        }

        int randNum = Random.Range(0, sumNum);
        int judgeNum = 0;
        int sumProbNum = 0;
        for (int i = 0; i < _probList.Count; i++)
        {
            sumProbNum += _probList[i];        //確率を探索
            if (randNum < sumProbNum)
            {                           //確率の範囲内かどうか
                judgeNum = i;       //idを返します
                break;
            }
        }
        return judgeNum;
    }

    public static void CallEnemies(int _num)
    {
        Vector3 _distPos = new Vector3(8f, 0f, 0f);
        for (int i = 0; i < _num; i++)
        {
            int randAngle = Random.Range(0, 360);
            // Each enemy rotates the previous offset by another random angle. Every spawn stays 8
            // units away from the player horizontally, in a random direction.
            _distPos = Quaternion.Euler(0f, randAngle, 0f) * _distPos;
            GameCommonManager.GetInstance().m_enemyPopManager.PopEnemyByRand(GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland(), false, GameCommonManager.GetInstance().GetPlayer().transform.position + _distPos);
        }
    }

    /// <summary>
    /// 敵をよぶ　継続時間 num　それぞれの系統でそれぞれの処理を記述
    /// </summary>
    public static IEnumerator CallEnemiesCol(float _time, int _oneNum)
    {
        // One wave of _oneNum enemies every 2 s until the time runs out, capped at 99 waves.
        // Example: _time 5 spawns at 0, 2 and 4 s, giving three waves, and ends at 6 s.
        float remainTime = _time;
        for (int i = 0; i < 99; i++)
        {
            CallEnemies(_oneNum);
            yield return new WaitForSeconds(2.0f);
            remainTime -= 2f;
            if (remainTime <= 0)
            {
                break;
            }
        }

        yield return null;
    }

    public static IEnumerator CallEnemiesColByNum(float _allTime, int _allNum)
    {
        // Spreads _allNum single spawns evenly over _allTime. Example: 6 s with 3 enemies spawns
        // at 0, 2 and 4 s. With _allNum 0 nothing spawns.
        float oneTime = _allTime / _allNum;

        for (int i = 0; i < _allNum; i++)
        {
            CallEnemies(1);
            yield return new WaitForSeconds(oneTime);
        }

        yield return null;
    }

    public static void CallEnemiesSeqByNum(float _allTime, int _allNum)
    {
        //敵呼び演出
        Sequence seq = DOTween.Sequence();
        // Same timing as CallEnemiesColByNum, but driven by a DOTween sequence, so no
        // MonoBehaviour has to host a coroutine.
        float oneTime = _allTime / _allNum;

        for (int i = 0; i < _allNum; i++)
        {
            seq.AppendCallback(() => {
                CallEnemies(1);
            });
            seq.AppendInterval(oneTime);
        }
    }

    public static int GetWeaponRandID(int _max, Weapon.SwordInfo _swordInfo)
    {
        int _idx = 0;

        // Keeps only the swords whose color matches. The result is a deferred query, so each
        // Count() call enumerates the dictionary again.
        var sameColorSwords = (from a in Weapon.m_swordInfoDic
                    where a.Value.color == _swordInfo.color
                    select a);

        Debug.Log("絞り込み結果数=" + sameColorSwords.Count());
        // When 1 to _max−1 swords match, an index is drawn from 1 to count−1; otherwise from 1 to
        // _max−1. Index 0 of the filtered order is never returned. Example: 5 matches with _max 10
        // gives an index of 1 to 4.
        if (0 < sameColorSwords.Count() && sameColorSwords.Count() < _max)
        {
            _idx = Random.Range(1, sameColorSwords.Count());
        }
        else
        {
            _idx = Random.Range(1, _max);
        }

        return sameColorSwords.ToList()[_idx].Key;
    }

    /// <summary>
    /// 色が似ているものを抽出
    /// </summary>
    public static int GetWeaponRandIDByColor(int _max, Weapon.COLOR _color)
    {
        // A probe with only the color set. GetWeaponRandID reads nothing else from it.
        Weapon.SwordInfo _swordInfo = new Weapon.SwordInfo(_color, Weapon.FORM.NONE);

        return GetWeaponRandID(_max, _swordInfo);
    }

    //_type=0=>"_"
    //_type=1=>"(***)"
    /// <param name="_digit">デフォルトの-1なら何桁でも対応する しかし画像は何桁でどう対応しているかわからないです</param>
    public static string CreateNumStr(int _num, int _type, int _digit = -1)
    {
        StringBuilder _strBuilder;
        if (_digit != -1)
        {
            // PadLeft only lengthens the string, so numbers wider than _digit stay whole. Example:
            // 7 with _digit 3 gives "007".
            _strBuilder = new StringBuilder(_num.ToString().PadLeft(_digit, '0'));
        }
        else
        {
            _strBuilder = new StringBuilder(_num.ToString());
        }
        // Type 0 prefixes an underscore, type 1 wraps the number in parentheses, and any other
        // type adds nothing. Example: (7,0,3) gives "_007", and (12,1) gives "(12)".
        switch (_type)
        {
            case 0:
                _strBuilder.Insert(0, "_");
                break;
            case 1:
                _strBuilder.Insert(0, "(");
                _strBuilder.Append(")");
                break;
            
        }

        return _strBuilder.ToString();
    }

    public static void DestroyAllPopup()
    {
        // Only entries that carry a Popup are destroyed. Their screen slot is released first
        // unless their ID is -1. Destroy takes effect at the end of the frame.
        foreach (GameObject _obj in GameCommonManager.GetInstance().m_constPosManager.m_usingList)
        {
            if (null == _obj)
            {
                continue;
            }

            Popup _popup = _obj.GetComponent<Popup>();
            if (null != _popup)
            {
                if (_popup.m_posID != -1)
                {
                    GameCommonManager.GetInstance().m_constPosManager.ResetUsing(_popup.m_posID);
                }
                Destroy(_obj);
            }
        }
    }

    public static int RandZeroOne()
    {
        // Returns 0 or 1, because the int range excludes 2.
        return Random.Range(0, 2);
    }

    public static string GetRandomName()
    {
        // The index covers every sword-name entry for the current language, and column 0 is read.
        int _randVal = UnityEngine.Random.Range(0, GameCommonManager.GetInstance().m_textLoader_swordName.GetTextNum(GameCommonManager.s_settedLang));
        Debug.Log("name rand = " + _randVal);
        return GameCommonManager.GetInstance().m_textLoader_swordName.SearchText(_randVal, 0, GameCommonManager.s_settedLang);
    }

    public static void ShowBlackBG(GameCommonManager.ID_BLOCK_BG _id = GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000, float _delay = 0f, bool _noneFade = false)
    {
        //それぞれのタイミングで出して真っ暗にする
        if (_noneFade)
        {
            // The immediate path sets alpha 0.5 and shows the background. It ignores _delay; only
            // the fade path uses it.
            GameObject _obj = GameCommonManager.GetInstance().GetBlockBG(_id);
            Image _bgImage = _obj.GetComponent<Image>();
            _bgImage.color = new Color(_bgImage.color.r, _bgImage.color.g, _bgImage.color.b, 0.5f);
            _obj.SetActive(true);
        }
        else
        {
            FadeOutInImage(GameCommonManager.GetInstance().GetBlockBG(_id), 0.2f, true, _delay, 0.5f);
        }
    }

    public static void CloseBlackBG(GameCommonManager.ID_BLOCK_BG _id = GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000, bool _noneFade = true)
    {
        // Hiding is immediate by default. The fade path starts again from alpha 0.5 and
        // deactivates the background at the end.
        if (_noneFade)
        {
            GameCommonManager.GetInstance().GetBlockBG(_id).SetActive(false);
            return;
        }
        FadeOutInImage(GameCommonManager.GetInstance().GetBlockBG(_id), 0.2f, false, 0f, 0.5f);
    }

    public static void ShowFlavorText(string _text, float _time = 2f)
    {
        GameCommonManager.GetInstance().m_flavorText.text = _text;
        // The CanvasGroup sits on the text's parent. The fixed tween id means a new message cuts
        // off the previous one's fade.
        ShowCanvasObjAndFadeOut(GameCommonManager.GetInstance().m_flavorText.transform.parent.gameObject, _time, "FlavorText");
    }

    public static void ShowUIText(string _text, float _time)
    {
        GameCommonManager.GetInstance().m_UIText.text = _text;
        // Here the CanvasGroup is on the text object itself, with its own id, so it does not
        // interrupt the flavor text.
        ShowCanvasObjAndFadeOut(GameCommonManager.GetInstance().m_UIText.gameObject, _time, "UIText");
    }

    public static void ShowUIText2(string _text, float _time)
    {
        GameCommonManager.GetInstance().m_UIText2.text = _text;
        ShowCanvasObjAndFadeOut(GameCommonManager.GetInstance().m_UIText2.gameObject, _time, "UIText2");
    }

    public static float GetUptoDownPos(Vector3 _pos, GameObject _igonoreObj = null, float _minPos = -10f)
    {
        //上から下へレイを飛ばす
        Ray _ray = new Ray(_pos + Vector3.up * 10.0f, -Vector3.up);
        RaycastHit[] _hits;
        _hits = Physics.RaycastAll(_ray, 20.0f);

        //当たったオブジェクトが地面かつカメラからみて一番近い座標を取得する
        float _hight = float.MinValue;
        foreach (RaycastHit _hit in _hits)
        {
            // The highest hit tagged EARTH wins, skipping _igonoreObj. Example: with ground at -3
            // and a platform at 2, the result is 2.
            if (_igonoreObj != _hit.transform.gameObject && "EARTH" == _hit.transform.gameObject.tag)
            {
                if (_hight < _hit.point.y)
                {
                    _hight = _hit.point.y;
                }
            }
        }

        // With no ground hit the value stays at float.MinValue and becomes _minPos. Heights below
        // _minPos are raised to it as well.
        _hight = _hight < _minPos ? _minPos : _hight;

        return _hight;
    }

    public static string CreateBRstrByList(List<string> _list)
    {
        // Each entry, including the last, is followed by a newline. An empty list gives an empty
        // string.
        StringBuilder _strBuilder = new StringBuilder();
        foreach (string _str in _list)
        {
            _strBuilder.Append(_str);
            _strBuilder.Append("\n");
        }

        return _strBuilder.ToString();
    }

    public static IEnumerator WaitForSecondsByDelta(float _time)
    {
        float waitD_time = 0f;
        // Time.deltaTime is scaled, so a time scale of 0 stalls the wait. The first frame passes
        // before any time is added. A _time of 0 or less ends without waiting a frame.
        while (waitD_time < _time)
        {
            yield return null;
            waitD_time += Time.deltaTime;
        }

        yield break;
    }

    public static void SetAction(UnityAction _action, float _time)
    {
        // A delayed call driven by DOTween, so no MonoBehaviour is needed. It runs on scaled time,
        // like the other tweens here.
        Sequence _animSeq = DOTween.Sequence();
        _animSeq.AppendInterval(_time);
        _animSeq.AppendCallback(() => { _action.Invoke(); });
    }

    public static void ShowObjAfterBlackFade(GameObject _obj)
    {
        Sequence _animSeq = DOTween.Sequence();
        // Timeline: 0–1 s fade the front background to fully opaque; at 1 s show _obj at once
        // (Boyon with a duration of 0).
        FadeOutInImage(GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000), 1f, true, 0f, 1f);
        _animSeq.AppendInterval(1f);
        _animSeq.AppendCallback(() =>
        {
            Boyon(_obj, 0f, 1f, 1f, 0f, 1f);
        });
        _animSeq.AppendInterval(1f);
        // At 2 s fade the front background back out, and set the 2000-layer background's alpha to
        // 0.6 without activating it.
        _animSeq.AppendCallback(() =>
        {
            FadeOutInImage(GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000), 1f, false, 0f, 1f);
            Image _bgImage = GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000).GetComponent<Image>();
            _bgImage.color = new Color(_bgImage.color.r, _bgImage.color.g, _bgImage.color.b, 0.6f);
        });
    }

    public static void RotateSlow(GameObject _myObj, GameObject _targetObj, float _time)
    {
        Vector3 diff = _targetObj.transform.position - _myObj.transform.position;
        // Vector3.Angle is unsigned (0–180°), so the sign is taken from diff.z, and 90° is
        // subtracted to turn it into a yaw. Example: a target along +z gives 90 − 90 = 0 (face
        // +z); a target along +x gives 180 − 90 = 90 (face +x).
        float angle = Vector3.Angle(Vector3.left, diff);
        angle = diff.z < 0 ? -angle : angle;
        angle -= 90f;

        _myObj.transform.DORotate(new Vector3(0f, angle, 0f), _time, RotateMode.Fast);
    }

    public static GameObject CreateObject(string _resName, Vector3 _pos, Vector3? _scale = null, float _angle = -1f)
    {
        var resource = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(_resName);
        if (null == resource)
        {
            Debug.LogError("リソース" + _resName + " がありませんでした");
            return null;
        }
        var instance = GameObject.Instantiate(resource, _pos, Quaternion.identity);

        if (_scale != null)
        {
            instance.transform.localScale = (Vector3)_scale;
        }

        // Only a positive angle is applied. The default -1, and 0 or any negative value, leave the
        // identity rotation.
        if (0 < _angle)
        {
            instance.transform.localEulerAngles = new Vector3(0, _angle, 0);
        }

        return instance;
    }

    public static void SetTipsRand(Text _text)
    {
        // Until the tips array is loaded, a placeholder pushed down by three line breaks is shown
        // instead.
        if (GameCommonManager.s_tipsString == null)
        {
            _text.text = "\n\n\nLoading...";
            return;
        }
        _text.text = GameCommonManager.s_tipsString[UnityEngine.Random.Range(0, GameCommonManager.s_tipsString.Length)];
    }

    public static string SearchNormalText(int _id)
    {
        // Reads column 0 of the word table in the currently set language.
        return GameCommonManager.GetInstance().m_textLoader_word.SearchText(_id, 0, GameCommonManager.s_settedLang);
    }

    public static void ShowRequestReview()
    {
        // The flag is saved before the popup is shown, so the request appears once, whether the
        // player accepts or dismisses it. Accepting opens the fixed URL below.
        if(!SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.REQUEST_REVIEW))
        {
            SaveLoad.Save(SaveLoad.SAVE_KEY.REQUEST_REVIEW, true);

            string _str = GameCommonManager.GetInstance().m_textLoader_longText.SearchText(14, 0, GameCommonManager.s_settedLang);
            GameUtility.ShowPopup(_str, GameUtility.SearchNormalText(70), () =>
            {
                string url = "market://details?id=com.example.holyswordsurvival";
                Application.OpenURL(url);
            }, null, false);
        }
    }
}
