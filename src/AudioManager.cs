/*
 * Plays sound effects and looping background music through two AudioSources on one GameObject. The
 * existing source plays effects, and Awake adds a second one for music. Effects are limited by
 * four countdown slots, each held for 0.3 seconds after a play, with seNum counting busy slots.
 * Update frees the slots, and PlaySE drops new effects while all four are busy. Music clips are
 * loaded from Resources by the file name at the enum's index, and playBGMID records the last
 * requested track. Awake must run before any play call, because it creates both the second source
 * and the slot timers.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// BGMは常に流れているようなサウンド
    /// </summary>
    public enum ID_BGM
    {
        BGM1 = 0,
        BGM2,
        BGM3,
        BGM4,
        BGM5,
        BGM6,
        BGM7,
        BGM8,
        BGM9,
        BGM10,
        BGM11,

        NUM,
    }



    /// <summary>
    /// SEは一時的に流れる音
    /// </summary>
    public enum ID_SE
    {
        SWING = 0,
        ATK_SHORT,
        PUSHUUUN,
        PLAYER_ATK1,
        PLAYER_DAMAGE1,
        HEAVY_ENEMY_ATK,
        DOG,
        SUBURI,
        JUMP,
        ITEM_GET,
        CURE,
        MENU_OK,
        MENU_CANCEL,
        KANKAN,
        PO,
        OK_SP,
        PIPIPI,
        START_OK,
        HEAL,   // 回復魔法
        WIND,   // 風魔法
        HOLY,   // 聖属性魔法
        ELEPHANT_PAOOOON,
        LION,
        KANKAN_SEKIBAN,
        DON,
        HI_GROWUP,
        HYUHYUHYUN,
        PAAAAN,
        SHUUUUN,
        PON,   
        KATANA,
        SLASH,
        ENEMY_SHUN,
        BIRD,
        SWING2,
        TAIKO_DON,
        TOKEI,
        PIYOPIYO,
        PAGE,
        KASAKASA,
        DASH_SUPER,
        BUSYUN,
        JIWARE,
        LION2,
        MONSTER_CRY,
        REGI,
        ADDGEM,
        BROKEN,

        NUM,
        

    }
    
    /// <summary>
    /// Clips are indexed by ID_SE value, so their order in the inspector must follow the enum.
    /// PlaySE ignores any ID at or past the array length.
    /// </summary>
    public AudioClip[] SE;
   
    private AudioSource audioSource;

    private AudioSource audioSourceBGM;

    /// <summary>
    /// 現在ならしているSEの数
    /// </summary>
    int seNum;
    /// <summary>
    /// One countdown per effect slot, in seconds; a value at or below zero marks the slot free.
    /// </summary>
    float[] timeCnt;

    private const int MAX_PLAY_SE_NUM = 4;

    // 最後に鳴らしたBGMのID
    private int playBGMID = int.MaxValue;

    //音と音素材ファイルの名前のやつらが一致しなければならない
    static string[] m_BGMfileName =
    {
        "decision-mizunomiko",
        "ForestGrowth",
        "Mujintou_short",
        "Isogeisoge",
        "Dawn",
        "decision-tsuioku",
        "decision-kazenodaichi_short",
        "decision-sworddancer_short",
        "decision-sworddancer_short",
        "Boukenshanogirudo",
        "decision-seichounokane_short"
    };

    // 呼び出しもとで音楽流すと毎フレーム呼んでもPlayBGMと違ってもう曲かかってたらかけないのに対応
    public int GetPlayBGMID() { return playBGMID; }

    /// <summary>
    /// Uses the same 0.3 base as PlayBGM's default volume, e.g. a value of 0.5 gives a source
    /// volume of 0.15.
    /// </summary>
    public void SetBGMVolume(float _value)
	{
        audioSourceBGM.volume = 0.3f * _value;
    }


    void Update()
    {
        for(int i = 0; i < MAX_PLAY_SE_NUM; i++)
        {
            if(timeCnt[i] <= 0) { continue; }
            timeCnt[i] -= Time.deltaTime;
            // A slot counts as freed only on the frame its timer crosses zero, so seNum drops
            // exactly once per claimed slot.
            if(timeCnt[i] <= 0)
            {
                seNum--;
            }
        }
    }

    void Awake()
    {
        this.audioSource = gameObject.GetComponent<AudioSource>();
        this.audioSourceBGM = this.audioSource.gameObject.AddComponent<AudioSource>();

        timeCnt = new float[MAX_PLAY_SE_NUM];
    }

    #region SE
    /// <summary>
    /// 効果音を再生 (座標、効果音ID 基本は再生と同時に破棄用)
    /// </summary>
    /// <param name="_pos"></param>
    /// <param name="_seId"></param>
    public void PlaySE(Vector3 _pos, ID_SE _seId, float _pitch = 1.0f, float _volume = 0.5f)
    {
        if (this.SE.Length <= (int)_seId) { return; }

        // 多く同士ボリューム管理
        if (MAX_PLAY_SE_NUM <= seNum) {
            
            // With all four slots busy the effect is dropped, not queued; e.g. five effects
            // requested in one frame play only four.
            return;
        }
        // Claims the first free slot for 0.3 seconds. A free slot exists whenever seNum is below
        // four, so seNum and the slots stay in step.
        for (int i = 0; i < MAX_PLAY_SE_NUM; i++)
        {
            if (timeCnt[i] <= 0)
            {
                //多すぎないよう
                timeCnt[i] = 0.3f;
                seNum++;
                break;
            }
        }

        // ボリューム調整して再生
        float _setting_se = _volume * GameCommonManager.s_volume_se;
        audioSource.pitch = _pitch;
        // The volume is given once, as the shot's scale.
        audioSource.volume = 1.0f;
        // Final loudness is the caller's volume times the global effect setting, e.g. 0.5 × 0.8 =
        // 0.4, passed as the one-shot scale.
        audioSource.PlayOneShot(SE[(int)_seId], _setting_se);
    }
    #endregion


    /// <summary>
    /// BGMを再生(ID)
    /// </summary>
    /// <param name="_bgmId"></param>
    public void PlayBGM(ID_BGM _bgmId, float _pitch = 1.0f, float _volume = 0.3f)
    {
        // Replaces whatever was playing. The clip is loaded by name under Sound/BGM, so each
        // m_BGMfileName entry must name a clip in that Resources folder.
        audioSourceBGM.Stop();

        audioSourceBGM.pitch = _pitch;
        // ファイル再生
        audioSourceBGM.clip = Resources.Load("Sound/BGM/" + m_BGMfileName[(int)_bgmId]) as AudioClip;
        
        // Setting the volume here also undoes an earlier fade to zero.
        audioSourceBGM.volume = _volume *  GameCommonManager.s_volume_bgm;

        audioSourceBGM.loop = true;
        audioSourceBGM.Play();

        playBGMID = (int)_bgmId;
    }

    // 明示的に止めるBGM
    public void StopBGM()
	{
        audioSourceBGM.Stop();
    }

    // fadeOutする
    public void FadeOutBGM(float _time)
    {
        // Tweens only the music source's volume to zero over _time; playback continues silently
        // until it is stopped or replaced.
        Sequence sequence = DOTween.Sequence()
        .Append(
            audioSourceBGM.DOFade(0, _time)
        );
    }
    // fadeOutしてplayBGMをする
    public void PlayBGMwithFadeOut(ID_BGM _id, float _time, float _volume = 0.3f)
    {
        StartCoroutine(PlayBGMwithFadeOutCol(_id, _time, _volume));
    }

    /// <summary>
    /// “徐々に音”を流し始める BGM切り替え用
    /// </summary>
    /// <param name="_id"></param>
    /// <param name="_time">“徐々に音”が流れ始めるまでの時間</param>
    /// <returns></returns>
    private IEnumerator PlayBGMwithFadeOutCol(ID_BGM _id, float _time, float _volume = 0.3f)
    {
        // Recorded before the fade, so a caller polling GetPlayBGMID every frame sees the new
        // track at once and does not start it again during the wait.
        playBGMID = (int)_id;
        FadeOutBGM(_time);
        // The extra half second lets the fade finish before PlayBGM restores the volume and starts
        // the new clip at pitch 1.
        yield return new WaitForSeconds(_time + 0.5f);
        PlayBGM(_id, 1.0f, _volume);

        
    }

}
