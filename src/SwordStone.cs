/*
 * Drives the sword stone on an island: the sword object stuck in it, its explanation text, the
 * score shown beside it, and the holy sword recorded in m_island.m_islandInfo. New swords come in
 * through SetSwordAndShowItemLayer, SetSword or StartSwordFallAnim, each dropping an object from
 * ten units above m_defaultSwordPos. PorottoSword takes the current sword out into the inventory
 * and can equip it. These methods share m_swordObj and the island's m_holySword. Start must run
 * before any drop, and m_island must be assigned before use.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections;
using System.Collections.Generic;

//==============================================
// 剣の石クラス
//==============================================
public class SwordStone : MonoBehaviour
{
    // What Island.IsNearSwordStone returns
    public enum NEAR_SWORD_STATE
    {
        FAR = 0,
        NEAR = 1,
        IN = 2,
        NONE = 3,
    }

    //目標の大きさに届いた時、剣を抜いた時の演出を再生中か？
    private bool                    m_isEffecting = false;

    [SerializeField] private GameObject  m_swordObj;
    [SerializeField] private TextMeshPro m_swordExplainText; //説明文
    [SerializeField] private Text        m_totalScoreText;

    public Vector3 m_defaultSwordPos { get; private set; } //剣の初期地点

    /// <summary>
    /// PorottoSword does nothing while this is true, and the jump sequence's closing callback sets
    /// it to false. It is static, so every stone shares it.
    /// </summary>
    public static bool s_porotto = false;
    /// <summary>
    /// Set for the whole of SetSwordAndShowItemLayerCol, so a call made while a run is in progress
    /// ends at once.
    /// </summary>
    private bool m_isShowSwordItemLayer = false;

    public Island m_island {
        get;
        set;
    }

    //==============================================
    // Start
    //==============================================
    void Start()
    {
        m_defaultSwordPos = m_swordObj.transform.position;
    }

    //==============================================
    // Update
    //==============================================
    void Update()
    {
    }

    //==============================================
    // 総合スコアをセットする
    //==============================================
    public void SetTotalScoreText(int _num)
    {
        int num = _num < 0 ? 0 : _num;
        m_totalScoreText.text = num.ToString();
    }

    //==============================================
    // 売却して、剣を変更する
    //==============================================
    public void SetSwordAndShowItemLayer(Item _holySword)
    {
        StartCoroutine(SetSwordAndShowItemLayerCol(_holySword));
    }
    private IEnumerator SetSwordAndShowItemLayerCol(Item _holySword)
    {
        //すでに呼び出し中なら抜ける
        if (m_isShowSwordItemLayer) yield break;

        m_isShowSwordItemLayer = true;
        m_isEffecting = true;

        //剣の力が無くなるので、装備してた剣があれば外す
        Item equipItem = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
        // Only an equipped SWORD_HOLY_001 weapon is taken off the player; other weapons stay
        // equipped.
        if (!object.ReferenceEquals(null, equipItem) && equipItem.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            GameCommonManager.GetInstance().GetPlayer().RemoveWeapon();
        }


        GameObject newSwordObj = null;
        //剣が入れ替わったので、剣を創ってアニメーションさせる
        if (!object.ReferenceEquals(null, _holySword))
        {
            // The new sword starts ten units above the stone. It is turned 90 degrees about z,
            // scaled to 0.7 and parented to the stone, then falls onto m_defaultSwordPos over 0.2
            // s with an InSine ease, and the wait lets the sound and shake play as it lands.
            newSwordObj = GameCommonManager.GetInstance().m_itemManager.CreateWeaponObj(_holySword.m_holyResID, m_defaultSwordPos + new Vector3(0f, 10f, 0f));
        }
        if (newSwordObj != null)
        {
            newSwordObj.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
            newSwordObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            newSwordObj.transform.parent = transform;

            float fallTime = 0.2f;
            newSwordObj.transform.DOMove(m_defaultSwordPos, fallTime).SetEase(Ease.InSine);
            yield return new WaitForSeconds(fallTime);

            //ズボオオオオオン　と刺さったSE
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.PAAAAN, 1f, 0.5f);
         
            SetExplainText(_holySword.m_swordExplainText);

            // Shows the new sword's own total, whereas SetSword shows the island's total with
            // passed days.
            SetTotalScoreText(_holySword.GetTotalScore());

            GameUtility.ShakeCamera(0.35f, 0.7f);
            yield return new WaitForSeconds(0.2f);

            EffectManager.PlayEffectNewScale(m_defaultSwordPos, EffectManager.PARTICLE.HOLY_LIGHT_SIMPLE, Vector3.zero, new Vector3(30f, 30f, 30f), 1f, 3f);

            //ヴンヴンヴンヴンヴンヴンヴン　とコンボしたSE
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.SHUUUUN, 1f, 0.5f);

        }

       
        // This runs before m_swordObj and the island's sword are replaced, so PorottoSword flies
        // the old object and puts the old Item into the inventory. In the reverse order it would
        // take the new sword. Only a recorded sword with a resource id above zero is pulled.
        if (!object.ReferenceEquals(null,m_swordObj))
        {
            //すでに石に剣が刺さってる場合、プロット君に抜いてもらうアニメーション
            if (!object.ReferenceEquals(null, m_island.m_islandInfo.m_holySword) && m_island.m_islandInfo.m_holySword.m_holyResID > 0)
            {
                PorottoSword(true, false);
                // The 1.5 s wait outlasts the 0.6 s jump, whose callback destroys whatever
                // m_swordObj holds at that moment. Storing the new object before that callback
                // runs would get the new sword destroyed.
                yield return new WaitForSeconds(1.5f);
            }
        }
        //剣の情報を設定
        if (!object.ReferenceEquals(null, _holySword))
        {
            m_swordObj = newSwordObj;
            // The island stores a new Item built from _holySword and takes the current user from
            // Network's statics as its master.
            m_island.m_islandInfo.m_holySword = new Item(_holySword);
            m_island.m_islandInfo.m_islandMasterName = Network.s_userName;
            m_island.m_islandInfo.m_islandMasterObjID = Network.s_userInfo_obj_id;
            m_isEffecting = false;
            {
                yield return new WaitForSeconds(1f);
            }
        }
     

        // Resume and the button reset run whether or not a sword was given.
        GameCommonManager.GetInstance().Resume();
        //ボタン管理を終了状態に戻す
        GameCommonManager.GetInstance().GetButtonManager().OnClickSwordStoneItemButton();

       

        // The guard is cleared before the last wait, so a new call can start during those 0.5 s.
        m_isShowSwordItemLayer = false;

        yield return new WaitForSeconds(0.5f);
        if (!GameCommonManager.GetInstance().IsClearScoreAttack())
        {
            GameCommonManager.GetInstance().GetButtonManager().ActiveSwordBtn();
        }
    }

    //==============================================
    // 聖剣を抜いてもらう 
    // プロットがぷろぷろしながら聖剣を引き抜いてくれる
    // _getSwordは聖剣をアイテムボックスに入れるかどうか
    // equipWeaponは抜いた聖剣を装備してくれるかどうか
    //==============================================
    public void PorottoSword(bool _getSword, bool equipWeapon)
    {
        // The pull is skipped only when IsClearScoreAttack is true and the scene is EVENT at the
        // same time; in every other case it runs.
        if (s_porotto)
        {
            return;
        }
        //CSAモード中は聖剣抜かない 
        if (GameCommonManager.GetInstance().IsClearScoreAttack() == false || GameCommonManager.GetInstance().m_nowScene != GameCommonManager.NOW_SCENE.EVENT)
        {
            //==============================================
            // 剣がジャンプして消えるアニメーション
            //==============================================
            Sequence seq = DOTween.Sequence();
            // With no sword object the sequence has no animation, and the callbacks appended below
            // have nothing to wait for.
            if (!object.ReferenceEquals(null, m_swordObj))
            {
                // The rotation, a one-hop jump of height 3 toward the player's position, and the
                // shrink to zero all run together for 0.6 s before the callback.
                seq.Append(m_swordObj.transform.DOLocalRotate(new Vector3(90f, -30f, 0f), 0.6f));
                seq.Join(m_swordObj.transform.DOJump(GameCommonManager.GetInstance().GetPlayer().transform.position, 3f, 1, 0.6f));
                seq.Join(m_swordObj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.6f));
                seq.AppendCallback(() => {
                    // The callback reads the field when it runs, not when the sequence is built.
                    // ReferenceEquals misses an object Unity has already destroyed, so Unity's
                    // overloaded != null is checked before Destroy, and the field is cleared
                    // either way.
                    if (!object.ReferenceEquals(null, m_swordObj))
                    {
                        if (m_swordObj != null)
                        {
                            Destroy(m_swordObj);
                        }

                        m_swordObj = null;
                    }
                    s_porotto = false;
                }
                );
            }

            // When _getSword is true, oldInfo is used without a null check, so the island must
            // have a sword recorded.
            Item oldInfo = m_island.m_islandInfo.m_holySword;

            //==============================================
            // 聖剣をアイテムボックスに入れる　かつ　登録所持リストに入れる
            //==============================================
            if (_getSword == true)
            {
                oldInfo.SetPotential("strong", -99);
                uint uniqID = GameCommonManager.GetInstance().m_itemManager.GetUniqID();
                Item newitem = GameCommonManager.GetInstance().m_ItemPopManager.CreateHaveItem(
                    oldInfo.GetItemType(), oldInfo.m_weaponType, oldInfo.GetPotentialDic(), oldInfo.m_holyResID, uniqID, oldInfo.m_level, oldInfo.m_name);
                // The equip below then finds this inventory copy.
                oldInfo.m_itemUniqID = uniqID;

                seq.AppendCallback(() => {
                    // The flavor text waits in the sequence until the jump ends; text 123 is
                    // formatted with the sword's name.
                    GameUtility.ShowFlavorText(string.Format(GameUtility.SearchNormalText(123), oldInfo.m_name), 2f);
                }
                );
            }

            //==============================================
            // 聖剣を装備させる
            //==============================================
            if (equipWeapon == true)
            {
                seq.AppendCallback(() => {
                    if (!object.ReferenceEquals(null, oldInfo))
                    {
                        // oldInfo.m_itemUniqID is the inventory copy's id when one was made above.
                        Item newitem = GameCommonManager.GetInstance().m_itemManager.SearchHaveItem(oldInfo.m_itemUniqID);
                        // When _getSword is false, the id is whatever oldInfo already had, so the
                        // search looks up that existing item.
                        StartCoroutine(GameCommonManager.GetInstance().m_itemManager.EquipWeapon(newitem));
                    }
                }
                );
            }

            // The island's sword is cleared at once, before the sequence ends. The callbacks hold
            // their own oldInfo reference, so this does not affect them.
            m_island.m_islandInfo.m_holySword = null;
        }

    }

    //願望発動によって、剣を変更するための処理
    //==============================================
    // 剣を変更する
    //==============================================
    public void SetSword(Item _holySword)
    {
        // Replaces the sword at once: the old object is destroyed without the pull animation, and
        // nothing goes to the inventory.
        if (!object.ReferenceEquals(null, m_swordObj))
        {
            if (m_swordObj != null)
            {
                Destroy(m_swordObj.gameObject);
            }

            m_swordObj = null;
        }
        //剣が入れ替わったので、剣を創ってアニメーションさせる
        GameObject newSwordObj = GameCommonManager.GetInstance().m_itemManager.CreateWeaponObj(_holySword.m_holyResID, m_defaultSwordPos + new Vector3(0f, 10f, 0f));
        newSwordObj.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
        newSwordObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        newSwordObj.transform.parent = transform;

        float fallTime = 0.2f;
        // The fall is started but not awaited, so the text, the object and the island record are
        // updated in the same frame.
        newSwordObj.transform.DOMove(m_defaultSwordPos, fallTime).SetEase(Ease.InSine);

        SetExplainText(_holySword.m_swordExplainText);

        m_swordObj = newSwordObj;

        m_island.m_islandInfo.m_holySword = new Item(_holySword);

        // The score is read after the new Item is stored, so it reflects the new sword.
        SetTotalScoreText(m_island.m_islandInfo.GetTotalScoreWithPassDays());
    }
 
    //願望発動によって、剣を変更するための処理ここまで

    //==============================================
    // 剣の説明文を改行入れてセットする
    //==============================================
    void SetExplainText(string _str)
    {
        if (string.IsNullOrEmpty(_str))
        {
            m_swordExplainText.text = string.Empty;
            return;
        }
        // Line breaks are stripped and one is put after every 12 characters. Trace: 30 characters
        // give count 2 and inserts at 12 and 25, so lines of 12, 12 and 6. Exactly 24 characters
        // give inserts at 12 and 25, the second at the very end, which leaves a trailing break.
        int count = _str.Replace("\n", string.Empty).Length / 12;

        string str = _str.Replace("\n", string.Empty);

        for (int i =0; i< count; i++)
        {
            // Each earlier insert shifts later positions by one, hence the + i.
            str = str.Insert(12 * (i + 1) + i, "\n");
        }

        m_swordExplainText.text = str;
    }

    //==============================================
    // 島のスコア以下の聖剣なら超えられない
    //==============================================
    public bool CanChangeSword(Item _item)
    {
        // A sword whose total only equals the island's cannot replace it; the total must be
        // strictly higher.
        return m_island.m_islandInfo.GetTotalScoreWithPassDays() < _item.GetTotalScore();
    }

    void UpdateIslandText()
    {
        GameCommonManager.GetInstance().m_islandManager.UpdateIslandUIInfo(m_island);
    }

    //==============================================
    // 他人のロードで剣の表示
    //==============================================
    public IEnumerator StartSwordFallAnim(Item _holySword)
    {
        // The current sword is faded out but the field is kept until its pull has started; the
        // new object created below is stored in m_swordObj after that.
        if (!object.ReferenceEquals(null, m_swordObj) && !object.ReferenceEquals(null, m_swordObj.gameObject))
        {
            GameUtility.Shun(m_swordObj.gameObject, 0.2f, 0f);
        }

        // A null sword, or one of another weapon type, only fades the current sword out.
        if (object.ReferenceEquals(null, _holySword))
            yield break;

        if (_holySword.m_weaponType != Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            yield break;
        }
        //剣が入れ替わったので、剣を創ってアニメーションさせる
        GameObject newSwordObj = null;
        if (!object.ReferenceEquals(null, _holySword))
        {
            // Uses the same drop and effects as SetSwordAndShowItemLayerCol, but leaves
            // m_swordObj, the island record and the inventory untouched.
            newSwordObj = GameCommonManager.GetInstance().m_itemManager.CreateWeaponObj(_holySword.m_holyResID, m_defaultSwordPos + new Vector3(0f, 10f, 0f));
        }
        if (newSwordObj != null)
        {
            newSwordObj.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
            newSwordObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            newSwordObj.transform.parent = transform;

            float fallTime = 0.2f;
            newSwordObj.transform.DOMove(m_defaultSwordPos, fallTime).SetEase(Ease.InSine);
            yield return new WaitForSeconds(fallTime);

            //ズボオオオオオン　と刺さったSE
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.PAAAAN, 1f, 0.5f);

            SetExplainText(_holySword.m_swordExplainText);

            SetTotalScoreText(_holySword.GetTotalScore());

            GameUtility.ShakeCamera(0.35f, 0.7f);
            yield return new WaitForSeconds(0.2f);

            EffectManager.PlayEffectNewScale(m_defaultSwordPos, EffectManager.PARTICLE.HOLY_LIGHT_SIMPLE, Vector3.zero, new Vector3(30f, 30f, 30f), 1f, 3f);

            //ヴンヴンヴンヴンヴンヴンヴン　とコンボしたSE
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.SHUUUUN, 1f, 0.5f);
            // The closing wait makes a caller that yields on this coroutine resume one second
            // after the effects start.
            yield return new WaitForSeconds(1f);
        }
    }
}
