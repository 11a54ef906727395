/*
 * Plays and mixes background music, sound effects and voices in Unity: it builds tagged clip lists
 * from XML, adds one AudioSource component per sound, and advances everything once per frame.
 * Update reads the saved volumes and calls Check. Check starts queued cues on tempo boundaries
 * taken from the playing music, drops finished ones, and steps BGM fades and measure-synced
 * switches. It also runs delayed BGM requests. PlayBGM, PlaySE and PlayVoice only queue work that
 * Check carries out later. Start loads the Resources list, and Load adds the asset-bundle list
 * once bundles are ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// サウンド管理基底
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    /// <summary>
    /// The ids under which LoadVoice(int, …) keeps a character's voices.
    /// </summary>
    public enum VOICE
    {
        HOME = 0,
    }
    public static class VOICE_TYPE
    {
        public const int SELECT = 0;
    }

    // All Volume
    public float Volume_BGM = 1.00f;
    /// <summary>
    /// These public per-type volumes are never read by the code shown here; playback uses the ref_
    /// copies refreshed in Update.
    /// </summary>
    public float Volume_SE = 1.00f;
    public float Volume_VOICE = 1.00f;
    // 初期値
    const float Volume_BGM_Default = 0.25f;
    /// <summary>
    /// Returned by GetVolumeDefault, not applied to playback directly.
    /// </summary>
    const float Volume_SE_Default = 0.22f;
    const float Volume_VOICE_Default = 0.50f;
    // 参照用
    float ref_Volume_BGM;
    /// <summary>
    /// Per-frame copies of the saved volumes in the 0..1 range, set in Update and read by Check and
    /// the Play methods.
    /// </summary>
    float ref_Volume_SE;
    float ref_Volume_VOICE;

    /// <summary>
    /// Used as countMax for the first BGM when nothing else is playing.
    /// </summary>
    public int BgmFadeFrame = 30;       // BGM切替時のフレーム数
    /// <summary>
    /// Used as countMax whenever a BGM starts while another is still in BgmList.
    /// </summary>
    public int BgmCrossFadeFrame = 120; // BGMクロスフェード時のフレーム数
    /// <summary>
    /// FadeOutBGM sets count and countMax to this only on tracks that were at full volume.
    /// </summary>
    public int BgmFadeOutFrame = 120;   // BGM終了時のフレーム数

    /// <summary>
    /// Guards Load so the asset-bundle list is read once; Reset clears it so Load can run again.
    /// </summary>
    bool Loaded;

    /// <summary>
    /// BGM同期タイミング
    /// </summary>
    public enum TEMPO_TYPE: int {
        /// <summary>
        /// NONE is index 0, and updateTempo sets its flag true every frame, so cues using it start
        /// on the next Check.
        /// </summary>
        NONE,       // 同期しない
        GRID,       // 16分
        BEAT,       // 8分
        MEASURE,    // 小節
        MAX
    }

    /// <summary>
    /// BGM再生方法
    /// </summary>
    public enum BGM_CONNECT
    {
        IMMIDIATE,  // 即切替
        FADE,       // フェード切り替え
        MEASURE,    // 小節切り替え
    };

    /// <summary>
    /// サウンドソース
    /// </summary>
    class SoundSource
    {
        /// <summary>
        /// RANDOM makes PlaySE and PlayVoice pick a random clip; other values pick by index.
        /// </summary>
        public TYPE type;
        
        public class Info {
            public string name;
            /// <summary>
            /// Read into BGMCue.tempo and passed to SetTempo when that track starts.
            /// </summary>
            public float tempo;
            /// <summary>
            /// True sends PlayBGMAsync to Resources ("sound/" + name) instead of the resource
            /// manager.
            /// </summary>
            public bool rc;
        }
        
        // 不要データ
        public bool b_clip=true;
        public string name;
        public List<AudioClip> clips = new List<AudioClip>();

        // バリエーション
        public List<Info> infos = new List<Info>();
        
        // 参照データ
        public int playIndex;
        /// <summary>
        /// Reset to 0 at the start of every Check. PlaySE refuses once it reaches playNumMax, so
        /// with the default of 1 each tag starts at most one SE per frame.
        /// </summary>
        public int playNum;
        public int playNumMax = 1;

        public enum TYPE
        {
            NONE,
            RANDOM,
        };
    }

    /// <summary>
    /// サウンド再生単位
    /// </summary>
    class SoundCue
    {
        /// <summary>
        /// Set when Check calls Play on a tempo boundary; until then the cue waits in CueList.
        /// </summary>
        public bool playeStart;
        /// <summary>
        /// Set the first frame the source is seen playing. Only a cue with played true that has
        /// stopped is released, so a cue that has not started yet is never removed as finished.
        /// </summary>
        public bool played;
        /// <summary>
        /// Index into the Tempo flags that decides when the cue may start.
        /// </summary>
        public int tempoID;
        public TYPE typeID;
        public AudioSource source;

        public enum TYPE
        {
            BGM,
            SE,
            VOICE,
        };

        public SoundCue(TYPE type,TEMPO_TYPE tempo, AudioSource src)
        {
            typeID = type;
            tempoID = (int)tempo;
            source = src;
            played = false;
            playeStart = false;
        }

        /// <summary>
        /// Destroys only the AudioSource component; Check removes the cue from CueList on a later
        /// pass once source is null.
        /// </summary>
        public void Release()
        {
            if (source != null)
            {
                GameObject.Destroy(source);
            }
            source = null;
        }

    };

    /// <summary>
    /// BGM再生単位
    /// </summary>
    class BGMCue
    {
        public bool played;
        /// <summary>
        /// Set by FadeOutBGM. It makes Check count this track down even if it is the newest, and it
        /// blocks a measure switch.
        /// </summary>
        public bool fadeout;
        public bool measureChange;// 小節で切り替えるかどうか
        public bool active = true;
        public float tempo;
        /// <summary>
        /// Compared in PlayBGM to skip requests for the track already playing alone.
        /// </summary>
        public int index;
        /// <summary>
        /// Fade position: volume is count / countMax × BGM volume. Counting up fades in, counting
        /// down fades out, and a played track that reaches 0 is removed.
        /// </summary>
        public int count;
        public int countMax;
        /// <summary>
        /// Invoked by Check only for MEASURE switches, right after the new track starts.
        /// </summary>
        public callbackPlay callback;
        public int callbackParam;
        public AudioClip clip;
        public AudioSource source;
        public System.Action onPlayEnd;
        public void Release()
        {
            if (source != null)
            {
                GameObject.Destroy(source);
            }
            source=null;
            clip = null;
        }
    }

    /// <summary>
    /// BGM再生開始リクエスト
    /// </summary>
    class BGMReq
    {
        /// <summary>
        /// Checked one request at a time from the head of BgmReqList. Its waitCount is decremented
        /// once per Check, so 3 plays the track on the third frame.
        /// </summary>
        public int index;
        public int waitCount;
    };

    /// <summary>
    /// Index 0 is the oldest track, which drives tempo timing; the last index is the newest, which
    /// fades in.
    /// </summary>
    List<BGMCue> BgmList = new List<BGMCue>();
    List<BGMReq> BgmReqList = new List<BGMReq> ();

    public float Bpm;// BMP
    /// <summary>
    /// Length in milliseconds of one GRID, BEAT and MEASURE step at the current Bpm; index 0 (NONE)
    /// stays 0.
    /// </summary>
    int[] TempoTime = new int[(int)TEMPO_TYPE.MAX];
    /// <summary>
    /// Position inside the current step as a 0..1 fraction, set by updateTempo.
    /// </summary>
    float[] TempoRate = new float[(int)TEMPO_TYPE.MAX];
    /// <summary>
    /// Per-type flag that is true on the frame the music crosses a step boundary; Check starts
    /// queued cues when their flag is set.
    /// </summary>
    bool[] Tempo = new bool[(int)TEMPO_TYPE.MAX];
    int SoundTime;

    List<SoundCue> CueList = new List<SoundCue>();
    Dictionary<string, SoundSource> srcList = new Dictionary<string,SoundSource>();
    Dictionary<string, SoundSource> voiceList = new Dictionary<string, SoundSource>();
    
    /// <summary>
    /// Cache of every clip loaded from the XML lists, keyed by file name. Repeated names reuse the
    /// clip, and a failed load is cached as null. PlaySE(string, bool) can only play names found
    /// here.
    /// </summary>
    Dictionary<string, AudioClip> soundClipList = new Dictionary<string, AudioClip>();

    public delegate void callbackPlay(int param);
    GameResourceManager grm;

    /// <summary>
    /// Keeps one manager alive across scene loads and destroys any later copy.
    /// </summary>
    public void Awake()
    {
        if (this != SoundManager.Instance)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }


    void LoadSoundList(string xmlName)
    {
        // Loads the XML text from Resources; LoadSoundListAsync then does the parsing and clip
        // loading as a coroutine.
        var xmlObj = Resources.Load(xmlName) as TextAsset;
        
        StartCoroutine(LoadSoundListAsync(xmlObj.text));
    }
    void LoadSoundListFromAssetBundle(string xmlName)
    {
        // Same parsing as LoadSoundList, but the XML text comes from the asset-bundle resource
        // manager.
        var xmlText = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadXML(xmlName, "xml");

        StartCoroutine(LoadSoundListAsync(xmlText));
    }
    /// <summary>
    /// サウンドリソースリストを読み込む
    /// </summary>
    IEnumerator LoadSoundListAsync(string xmlText)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xmlText);

        // Each set element becomes one SoundSource keyed by its tag. A set whose tag already
        // exists merges into the existing entry, which is how the Resources list and the bundle
        // list combine.
        XmlNodeList setList = xmlDoc.GetElementsByTagName("set");
        foreach (XmlNode set in setList)
        {
            // Children read before the tag element land on this fresh object, which is dropped if
            // the tag turns out to exist already.
            SoundSource src = new SoundSource();
            XmlNodeList sc = set.ChildNodes;
            
            bool bAdd = true;

            foreach (XmlNode i in sc)
            {
                if (i.Name == "tag")
                {
                    src.name = i.InnerText;
                    if (srcList.ContainsKey(src.name))
                    {
                        src = srcList[src.name];
                        bAdd = false;
                    }
                }
                else if(i.Name == "src"){
                    if(i.InnerText=="filename"){
                        src.b_clip = false;
                    }
                }
                else if (i.Name == "rc_name"){
                    if (src.b_clip)
                    {
                        AudioClip clip=null;

                        ///// resources
                        if (!soundClipList.ContainsKey(i.InnerText))
                        {
                            // rc_name entries load from Resources under "sound/", and the
                            // coroutine waits until the request is done.
                            var load = Resources.LoadAsync("sound/"+i.InnerText);
                            yield return new WaitWhile(()=> !load.isDone);

                            clip = (load as ResourceRequest).asset as AudioClip;
                            if (clip == null)
                            {
                                Debug.LogError("file not found:" + i.InnerText);
                            }

                            // Missing clips are still cached as null, and the null is added to
                            // src.clips. PlaySE later destroys the AudioSource when it picks such
                            // a clip.
                            soundClipList.Add(i.InnerText, clip);
                        }
                        else {
                            clip = soundClipList[i.InnerText];
                        }

                        src.clips.Add(clip);
                    }
                }
                else if (i.Name == "name")
                {
                    if (src.b_clip)
                    {
                        AudioClip clip=null;

                        ///// from assetbundle
                        if (!soundClipList.ContainsKey(i.InnerText))
                        {
                            string fileName = i.InnerText;

                            // name entries load through the resource manager, so grm must be set
                            // before this branch runs.
                            yield return StartCoroutine(
                                grm.LoadAudioAsync(fileName, delegate(AudioClip inClip) { clip = inClip; })
                            );

                            if (clip == null)
                            {
                                Debug.LogError("file not found:" + i.InnerText);
                            }

                            soundClipList.Add(i.InnerText, clip);
                        }
                        else {
                            clip = soundClipList[i.InnerText];
                        }

                        src.clips.Add(clip);
                    }
                }
                else if (i.Name == "clip")
                {
                    XmlNodeList clipNode = i.ChildNodes;
                    // Each clip element becomes one variation (name, tempo, rc). The "bgm" tag's
                    // infos are the track list that PlayBGM indexes.
                    SoundSource.Info info = new SoundSource.Info();
                    foreach (XmlNode j in clipNode)
                    {
                        if (j.Name == "name")
                        {
                            info.name = j.InnerText;
                        }
                        else if (j.Name == "tempo")
                        {
                            info.tempo = float.Parse(j.InnerText);
                        }
                        else if (j.Name == "rc")
                        {
                            // The mere presence of an rc element marks the variation as a
                            // Resources clip, whatever its text.
                            info.rc = true;
                        }
                    }
                    src.infos.Add(info);
                }
                else if (i.Name == "type" && i.InnerText == "random")
                {
                    src.type = SoundSource.TYPE.RANDOM;
                }
            }
            
            if(bAdd){
                srcList.Add(src.name,src);
            }
        }
    }

    /// <summary>
    /// ロード処理
    /// </summary>
    public void Load()
    {
        // Only the first call after Start or Reset does anything.
        if (Loaded)
        {
            return;
        }
        Loaded = true; 
        // Load Sound List
        LoadSoundListFromAssetBundle("soundlist");
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        // Gives the tempo tables valid non-zero step lengths before any music has played.
        SetTempo(130f);
        LoadSoundList("xml/soundlist_rc");

        // grm is assigned here, after LoadSoundList has already started its coroutine. It must be
        // set before Load, whose list loads clips through grm.
        grm = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance;
        // If bundles are not ready yet, Load has to be called later from outside.
        if (SingletonMonoBehaviour<AssetFileManager>.Instance.AssetBundleReady)
        {
            Load();
        }
    }

    /// <summary>
    /// リセット処理
    /// </summary>
    public void Reset()
    {
        // Stops all audio, clears lists and caches, and reloads only the Resources list. With
        // Loaded false, the next Load reads the bundle list again. Until then, PlayBGM fails
        // whenever the "bgm" tag has not been reloaded.
        ResetBGM();
        ResetSE();
        ResetVoice();
        CueList.Clear();
        srcList.Clear();
        soundClipList.Clear();
        LoadSoundList("xml/soundlist_rc");

        Loaded = false;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    public void Update()
    {
        // Lets SaveData set up its volume entries before they are read below.
        if (SaveData.IsInitVolume())
        {
            SaveData.AddVolume();
        }

        // Saved volumes are scaled by 0.01, so a saved 25 becomes 0.25.
        ref_Volume_BGM = SaveData.GetVolume(SaveData.VOLUME_ID.BGM)   * 0.01f;
        ref_Volume_SE = SaveData.GetVolume(SaveData.VOLUME_ID.SE) * 0.01f;
        ref_Volume_VOICE = SaveData.GetVolume(SaveData.VOLUME_ID.VOICE) * 0.01f;

        // Volumes must be refreshed before Check, which applies them to sources this same frame.
        Check();
    }

    #region TempoSound

    /// <summary>
    /// Tempo設定
    /// </summary>
    /// <param name="bpm"></param>
    public void SetTempo(float bpm)
    {
        Bpm = bpm;
        // Only the GRID, BEAT and MEASURE flags are cleared; NONE (index 0) is left as is.
        for (int i = 1; i < (int)TEMPO_TYPE.MAX; i++)
        {
            Tempo[i] = false;
        }

        // Worked at 130 BPM: 60000/130 = 461.5 ms; GRID = (int)(461.5/4) = 115, BEAT = 461,
        // MEASURE = (int)(240000/130) = 1846.
        TempoTime[(int)TEMPO_TYPE.GRID] = (int)((60000.0f / Bpm)/4);
        TempoTime[(int)TEMPO_TYPE.BEAT] = (int)(60000.0f / Bpm);
        TempoTime[(int)TEMPO_TYPE.MEASURE] = (int)((60000.0f*4) / Bpm);
    }

    /// <summary>
    /// Tempoを同期するべきチェック
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsTempo(TEMPO_TYPE type)
    {
        return Tempo[(int)type];
    }

    public float GetTempoRate(TEMPO_TYPE type)
    {
        return TempoRate[(int)type];
    }

    /// <summary>
    /// テンポ更新
    /// </summary>
    void updateTempo()
    {
        // With no BGM playing, every flag is true, so all queued cues start on the next Check.
        if (BgmList.Count <= 0)
        {
            for (int i = 1; i < (int)TEMPO_TYPE.MAX; i++)
            {
                Tempo[i] = true;
            }
            Tempo[0] = true;
        }
        else
        {
            BGMCue src = BgmList[0];
            int oldTime = SoundTime;
            // Time is taken from the oldest BGM source in milliseconds. The BGM must therefore
            // exist in BgmList for timing to advance.
            SoundTime = (int)(src.source.time * 1000);
            for (int i = 1; i < (int)TEMPO_TYPE.MAX; i++)
            {
                int oldBeat = oldTime % TempoTime[i];
                int beat = SoundTime % TempoTime[i];
                // A drop in the remainder means a boundary was crossed since the last frame.
                // Example with GRID 115: old 220 % 115 = 105, new 240 % 115 = 10, 105 > 10 so the
                // flag is true and the rate is 10/115 ≈ 0.087. A looping track that restarts also
                // drops the remainder and sets the flag.
                if (oldBeat > beat)
                {
                    Tempo[i] = true;
                }
                else
                {
                    Tempo[i] = false;
                }

                TempoRate[i] = (float)beat / TempoTime[i];
            }
            Tempo[0] = true;
        }
    }

    #endregion
   

    /// <summary>
    /// サウンド更新
    /// </summary>
    void Check()
    {
        // Clears the per-frame SE counters that PlaySE checks.
        foreach (KeyValuePair<string, SoundSource> pair in srcList)
        {
            pair.Value.playNum = 0;
        }

        // Tempo flags must be updated before the cue loop reads them.
        updateTempo();

        bool bIsVoice = false;
        bool isSe = false;

        // Walks backwards so RemoveAt does not skip entries.
        for (int i = CueList.Count - 1; i >= 0; i--)
        {
            // Sources destroyed by ResetSE or ResetVoice leave cues with a null source; these are
            // dropped here.
            if (CueList[i].source == null)
            {
                CueList[i].Release();
                CueList.RemoveAt(i);
            }
            else if (!CueList[i].playeStart)
            {
                if (Tempo[CueList[i].tempoID])
                {
                    CueList[i].source.Play();
                    CueList[i].playeStart = true;
                }
            }
            else if (CueList[i].source.isPlaying)
            {
                // Volume is reapplied every frame a cue plays, so changes to the saved volume take
                // effect at once. Playing SE and voice cues also set the flags that lower the BGM
                // below.
                switch (CueList[i].typeID)
                {
                    case SoundCue.TYPE.BGM:
                        CueList[i].source.volume = ref_Volume_BGM;
                        break;
                    case SoundCue.TYPE.SE:
                        CueList[i].source.volume = ref_Volume_SE;
                        isSe = true;
                        break;
                    case SoundCue.TYPE.VOICE:
                        CueList[i].source.volume = ref_Volume_VOICE;
                        bIsVoice = true;
                        break;
                }
                if (!CueList[i].played)
                {
                    CueList[i].played = true;
                }
            }
            else if (CueList[i].played)
            {
                CueList[i].Release();
                CueList.RemoveAt(i);
            }
        }

        bool bChange = false;
        //小節の瞬間に切り替える
        if (BgmList.Count >= 2)
        {
            BGMCue newCue = BgmList[1];
            if (newCue.measureChange && !newCue.fadeout)
            {
                bChange = true;
                // On a measure boundary, the old track is stopped and removed and the new one
                // starts. It plays at full volume because non-FADE cues begin with count equal to
                // countMax.
                if (Tempo[(int)TEMPO_TYPE.MEASURE])
                {
                    BGMCue oldCue = BgmList[0];
                    oldCue.source.Stop();
                    oldCue.Release();
                    BgmList.Remove(oldCue);

                    newCue.source.Play();
                    SetTempo(newCue.tempo);
                    if (newCue.callback != null)
                    {
                        newCue.callback(newCue.callbackParam);
                    }
                }
            }
        }

        //通常の切り替えフェード
        if (!bChange)
        {
            for (int i = BgmList.Count - 1; i >= 0; i--)
            {
                BGMCue cue = BgmList[i];
                // A track that has faded to 0 after playing at least one frame is stopped and
                // removed.
                if (cue.count == 0 && cue.played)
                {
                    cue.source.Stop();
                    cue.Release();
                    BgmList.Remove(cue);
                }
                else
                {
                    cue.played = true;
                    // Fires onPlayEnd once the playback time is within one second of the clip end,
                    // then clears it so it fires once.
                    if (cue.source.time >= (cue.clip.length - 1.0f))
                    {
                        cue.onPlayEnd.Exec();
                        cue.onPlayEnd = null;
                    }
                    // Only the newest, non-fading track counts up. Example with FADE and another
                    // track playing: the new track goes 1→120 while the old one goes 120→0 over
                    // the same 120 frames, then it is removed.
                    if (i == BgmList.Count - 1 && !cue.fadeout)
                    {
                        if ((++cue.count) >= cue.countMax)
                        {
                            cue.count = cue.countMax;
                        }
                    }
                    else
                    {
                        if ((--cue.count) <= 0)
                        {
                            cue.count = 0;
                        }
                    }

                    // Ducking stacks: a playing voice halves the BGM and a playing SE takes 0.8,
                    // so both together leave 0.4 of the faded volume.
                    cue.source.volume = (float)cue.count / cue.countMax * ref_Volume_BGM;
                    if (bIsVoice)
                    {
                        cue.source.volume *= 0.5f;
                    }

                    if (isSe)
                    {
                        cue.source.volume *= 0.8f;
                    }
                }
            }
        }

        //BGMリクエスト
        if (BgmReqList.Count > 0)
        {
            // Only the head request counts down; later requests wait until it has played.
            BGMReq req = BgmReqList[0];
            if (--req.waitCount <= 0)
            {
                // Delayed requests always use the FADE connection with no callback.
                PlayBGM(req.index);
                BgmReqList.Remove(req);
            }
        }
    }

    /// <summary>
    /// BGMを鳴らす
    /// </summary>
    /// <param name="index"></param>
    /// <param name="waitCount"></param>
    public void PlayBGM(int index, int waitCount)
    {
        // Queues the track for Check instead of starting it now; it is cleared by ResetBGM.
        BGMReq req = new BGMReq();
        req.index = index;
        req.waitCount = waitCount;
        BgmReqList.Add(req);
    }

    /// <summary>
    /// BGM再生(インデックス指定)
    /// </summary>
    /// <param name="index">BGMインデックス</param>
    public void PlayBGM(int index) {
        PlayBGM(index, BGM_CONNECT.FADE, null, 0);
    }

    public void PlayBGM(int index, System.Action onPlayEnd) {
        PlayBGM(index, BGM_CONNECT.FADE, null, 0, onPlayEnd);
    }

    /// <summary>
    /// BGM再生(インデックス指定)
    /// </summary>
    /// <param name="index">BGMインデックス</param>
    /// <param name="fade">フェードするかどうか</param>
    /// <param name="fadeFrame">フェードフレーム数</param>
    public bool PlayBGM(int index, BGM_CONNECT con, callbackPlay cb = null, int cbParam = 0, System.Action onPlayEnd=null)
    {
        // Tracks come from the "bgm" tag's infos. Without that tag nothing plays and the result is
        // false.
        if (!srcList.ContainsKey("bgm"))
        {
            return false;
        }

        SoundSource src = srcList["bgm"];
        // A negative index fades out all music instead of starting a track.
        if (index < 0)
        {
            FadeOutBGM();
            return false;
        }

        // Wraps the index into the track list: with 3 tracks, index 5 plays track 2.
        index = index % src.infos.Count;

        // Requesting the only playing track is a no-op, but the same track is accepted during a
        // crossfade.
        if (BgmList.Count == 1 && BgmList[0].index == index)
        {
            return false;
        }


        // Returning true means loading has started; a clip that fails to load is dropped silently
        // later.
        StartCoroutine(PlayBGMAsync(index, con, cb, cbParam, onPlayEnd));
        return true;
    }

    IEnumerator PlayBGMAsync(int index, BGM_CONNECT con, callbackPlay cb, int cbParam, System.Action onPlayEnd=null)
    {
        SoundSource src = srcList["bgm"];

        AudioClip clip=null;

        // rc tracks load from Resources "sound/", others through the resource manager.
        if (src.infos[index].rc)
        {
            var request = Resources.LoadAsync("sound/" + src.infos[index].name);

            yield return new WaitWhile(() => !request.isDone);

            clip = (request as ResourceRequest).asset as AudioClip;
        }
        else {
            string fileName = src.infos[index].name;

            yield return StartCoroutine(
                grm.LoadAudioAsync(src.infos[index].name, delegate(AudioClip inClip) { clip = inClip; })
            );
        }

        if (clip != null)
        {//AssetBundlesにあったら
            // IMMIDIATE stops and removes all current music and pending requests before the new
            // track is added.
            if (con == BGM_CONNECT.IMMIDIATE)//即時変更なら全部破棄
            {
                ResetBGM();
            }

            AudioSource source = null;
            source = this.gameObject.AddComponent<AudioSource>();
            source.volume = ref_Volume_BGM;

            BGMCue cue = new BGMCue();
            cue.clip = clip;
            cue.source = source;
            cue.source.clip = cue.clip;
            // Tracks loop, which is why the end is detected by time in Check rather than by the
            // source stopping.
            cue.source.loop = true;
            cue.tempo = src.infos[index].tempo;
            cue.index = index;
            cue.onPlayEnd = onPlayEnd;

            // MEASURE defers Play and SetTempo to Check's bar-line switch.
            if (con == BGM_CONNECT.MEASURE)
            {
                cue.measureChange = true;
                cue.callback = cb;
                cue.callbackParam = cbParam;
            }
            else
            {
                cue.source.Play();
                SetTempo(cue.tempo);
            }

            if (BgmList.Count >= 1)
            {
                // FADE starts at 1/countMax volume and ramps up; IMMIDIATE and MEASURE start at
                // full volume.
                cue.count = (con == BGM_CONNECT.FADE) ? 1 : BgmCrossFadeFrame;
                cue.countMax = BgmCrossFadeFrame;
            }
            else
            {
                cue.count = (con == BGM_CONNECT.FADE) ? 1 : BgmFadeFrame;
                cue.countMax = BgmFadeFrame;
            }

            BgmList.Add(cue);
        }
    }

    /// <summary>
    /// BGMキューが空いているかどうか
    /// </summary>
    /// <returns></returns>
    public bool ReadyBGM()
    {
        //処理中ならfalse
        if (BgmReqList.Count > 0){
            // Not ready while a delayed request is pending or a crossfade still has more than one
            // track in the list.
            return false;
        }

        if (BgmList.Count > 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BGMコールバックキャンセル
    /// </summary>
    public void CancelBGM_Callback()
    {
        // Clears the callbacks so a pending MEASURE switch still happens but invokes nothing.
        for (int i = BgmList.Count - 1; i >= 0; i--)
        {
            BGMCue cue = BgmList[i];
            cue.callback = null;
        }
    }

    /// <summary>
    /// BGMリセット
    /// </summary>
    public void ResetBGM()
    {
        for (int i = BgmList.Count - 1; i >= 0; i--)
        {
            BGMCue cue = BgmList[i];
            cue.source.Stop();
            cue.Release();
            BgmList.Remove(cue);
        }
        // Also drops delayed requests, so a later PlayBGM(int, int) from before the reset never
        // plays.
        BgmList.Clear();

        BgmReqList.Clear();
    }

    /// <summary>
    /// BGMフェードアウト
    /// </summary>
    /// <param name="wait"></param>
    public void FadeOutBGM()
    {
        // Marks every track as fading. Tracks already mid-fade keep their count and countMax, so
        // they finish from where they are.
        for (int i = BgmList.Count - 1; i >= 0; i--)
        {
            BGMCue cue = BgmList[i];
            cue.fadeout = true;
            if (cue.count == cue.countMax)
            {
                // Example: a track at 30/30 becomes 120/120 and then takes 120 frames to reach 0.
                cue.count = cue.countMax = BgmFadeOutFrame;
            }
        }
    }

    /// <summary>
    /// BGM停止
    /// </summary>
    public void StopBGM()
    {
        ResetBGM();
    }

    /// <summary>
    /// BGMポーズ
    /// </summary>
    /// <param name="bPause"></param>
    public void Pause(bool bPause)
    {
        for (int i = BgmList.Count - 1; i >= 0; i--)
        {
            BGMCue cue = BgmList[i];
            if (bPause)
            {
                cue.source.Pause();
            }
            else
            {
                cue.source.Play();
            }
        }
    }

    /// <summary>
    /// SE再生
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="index"></param>
    public void PlaySE(string tag, int index)
    {
        if (!srcList.ContainsKey(tag))
        {
            return;
        }

        SoundSource src = srcList[tag];
        // Example: a second PlaySE("x", 0) in the same frame is ignored, since playNum is only
        // reset in Check.
        if (src.playNum >= src.playNumMax)
        {
            return;
        }
        src.playNum++;

        AudioSource source = null;
        source = this.gameObject.AddComponent<AudioSource>();
        source.volume = ref_Volume_SE;

        //ランダム指定の場合ランダム
        if (src.type == SoundSource.TYPE.RANDOM)
        {
            source.clip = src.clips[UnityEngine.Random.Range(0, src.clips.Count)];
        }
        else
        {
            // The index is clamped to the last clip: with 3 clips, index 7 plays clip 2.
            source.clip = src.clips[Mathf.Min(src.clips.Count - 1, index)];
        }

        // An AudioSource with no clip is destroyed right away instead of being queued.
        if (source.clip == null)
        {
            if (source != null)
            {
                Destroy(source);
            }
        }
        else
        {
            // SE cues wait for the next GRID boundary, or start on the next frame when no BGM
            // plays.
            CueList.Add(new SoundCue(SoundCue.TYPE.SE, TEMPO_TYPE.GRID, source));
        }
    }

    /// <summary>
    /// SE再生
    /// </summary>
    /// <param name="cliptName">Preload済みのClip名</param>
    public void PlaySE(string clipName, bool canSkip=true)
    {
        // Only clips already cached in soundClipList by an XML list can play this way; any other
        // name is ignored.
        if (!soundClipList.ContainsKey(clipName))
        {
            return;
        }
        var a = soundClipList[clipName];
        if (a != null)
        {
            AudioSource source = null;
            source = this.gameObject.AddComponent<AudioSource>();
            source.clip = a;
            source.volume = ref_Volume_SE;

            // NONE tempo starts the sound on the next Check without waiting for a beat.
            var sc = new SoundCue (SoundCue.TYPE.SE, TEMPO_TYPE.NONE, source);
            // With canSkip, the call returns when any queued or playing cue already uses the same
            // clip.
            if (canSkip) {
                if (CueList.Any (s => s.source != null && s.source.clip == sc.source.clip)) {
                    return;
                }
            }
            CueList.Add(sc);
        }
    }

    /// <summary>
    /// SEリセット
    /// </summary>
    public void ResetSE()
    {
        foreach (SoundCue cue in CueList)
        {
            // Stops and destroys the sources now; Check removes the emptied cues from CueList
            // later.
            if (cue.typeID == SoundCue.TYPE.SE && cue.source != null)
            {
                cue.source.Stop();
                cue.played = true;
                cue.Release();
            }
        }
    }

    /// <summary>
    /// UIハンドラのSE再生
    /// </summary>
    public void PlaySE_ButtonSysOK()
    {
        // Button sounds pass canSkip false so every press queues a new sound.
        PlaySE("sys_ok", false);
    }


    /// <summary>
    /// UIハンドラのSE再生(キャンセル、戻る系)
    /// </summary>
    public void PlaySE_ButtonSysNG()
    {
        PlaySE("sys_backicon", false);
    }

    public void PlaySE_ButtonSelectDiver()
    {
        PlaySE("sys_select01", false);
    }

    public void PlaySE_ButtonFix()
    {
        PlaySE("sys_diverselect", false);
    }

    /// <summary>
    /// ボイス再生
    /// </summary>
    /// <param name="tag"></param>
    public void PlayVoice(string tag)
    {
        // Voices come only from voiceList, which loadVoice fills and ResetVoice clears.
        if (!voiceList.ContainsKey(tag))
        {
            return;
        }

        AudioSource source = null;
        source = this.gameObject.AddComponent<AudioSource>();
        source.volume = ref_Volume_VOICE;

        SoundSource src = voiceList[tag];
        if (src.type == SoundSource.TYPE.RANDOM)
        {
            source.clip = src.clips[UnityEngine.Random.Range(0, src.clips.Count)];
        }
        else
        {
            // Non-random voices play in turn: with 3 clips the order is 0, 1, 2, 0.
            source.clip = src.clips[src.playIndex];
            src.playIndex = (src.playIndex + 1) % src.clips.Count;
        }
        // Voices also wait for the next GRID boundary.
        CueList.Add(new SoundCue(SoundCue.TYPE.VOICE, TEMPO_TYPE.GRID, source));
    }

    /// <summary>
    /// IDで再生するボイスを登録する。
    /// </summary>
    /// <param name="id"></param>
    /// <param name="tag"></param>
    public void PlayVoice(int id, string tag)
    {
        // Builds the key the same way as LoadVoice(int, string, string): id 3 and tag "win" give
        // "id:3win".
        string key = "id:" + id + tag;

        PlayVoice(key);
    }

    /// <summary>
    /// 指定のファイルが存在するかどうか。
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public bool ExistsVoice(string fileName)
    {
        if (fileName == null)
        {
            return false;
        }

        // File names are lowered before the existence check.
        return grm.ExistsDataFile(fileName.ToLower());
    }

    /// <summary>
    /// Loads synchronously and appends the clip under tag. Repeated loads with one tag build a
    /// variation list for PlayVoice, and a failed load adds nothing and returns false.
    /// </summary>
    bool loadVoice(string tag, string name)
    {
        AudioClip clip = null;
        clip = grm.LoadAudio(name);
        if (clip == null)
        {
            Debug.LogError("voice error:" + tag + ":" + name);
            return false;
        }

        if (voiceList.ContainsKey(tag))
        {
            SoundSource src = voiceList[tag];
            src.clips.Add(clip);
        }
        else
        {
            SoundSource src = new SoundSource();
            // The source is named after the first file loaded under this tag.
            src.name = name;
            src.clips.Add(clip);
            voiceList.Add(tag, src);
        }

        return true;
    }

    /// <summary>
    /// Same as loadVoice, but the clip is loaded as a coroutine and no result is returned.
    /// </summary>
    IEnumerator LoadVoiceAsync(string tag, string name)
    {
        AudioClip clip = null;
        
        yield return StartCoroutine(
            grm.LoadAudioAsync(name, delegate(AudioClip inClip) { clip = inClip; })
        );

        if (clip == null)
        {
            Debug.LogError("voice error:" + tag + ":" + name);
            yield break;
        }

        if (voiceList.ContainsKey(tag))
        {
            SoundSource src = voiceList[tag];
            src.clips.Add(clip);
        }
        else
        {
            SoundSource src = new SoundSource();
            src.name = name;
            src.clips.Add(clip);
            voiceList.Add(tag, src);
        }

        yield break;
    }

    /// <summary>
    /// ボイスロード
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="name"></param>
    public bool LoadVoice(string name)
    {
        // The file name doubles as the voiceList key.
        return loadVoice(name, name);
    }

    public bool LoadVoice(int id, string tag, string name)
    {
        if (name == null)
        {
            return false;
        }

        string key = "id:" + id + tag;

        return loadVoice(key, name);
    }

    /// <summary>
    /// ボイスリセット
    /// </summary>
    public void ResetVoice()
    {
        // Stops and destroys voice sources and forgets all loaded voices. The voices must be
        // loaded again before PlayVoice works.
        foreach (SoundCue cue in CueList)
        {
            if (cue.typeID == SoundCue.TYPE.VOICE && cue.source != null)
            {
                cue.source.Stop();
                cue.played = true;
                cue.Release();
            }
        }
        voiceList.Clear();
    }

    /// <summary>
    /// ボイス停止
    /// </summary>
    public void StopVoice()
    {
        // Only voices already playing are stopped. Cues still waiting for a GRID boundary will
        // start afterwards, and stopped cues are released by Check on the next frame.
        foreach (SoundCue cue in CueList)
        {
            if (cue.typeID == SoundCue.TYPE.VOICE && cue.source != null && cue.source.isPlaying)
            {
                cue.source.Stop();
            }
        }
    }

    /// <summary>
    /// タイプ別でサウンドボリュームのデフォルト値を取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetVolumeDefault(SaveData.VOLUME_ID id)
    {

        // The defaults are on a 0..1 scale, while Update scales the saved volumes by 0.01.
        switch (id)
        {
            case SaveData.VOLUME_ID.BGM:
                return Volume_BGM_Default;
            case SaveData.VOLUME_ID.SE:
                return Volume_SE_Default;
            case SaveData.VOLUME_ID.VOICE:
                return Volume_VOICE_Default;
        }

        // 無い場合は1%の音量で再生させる
        return 0.01f;
    }

    #region SmartPhoneExtension

    /// <summary>
    /// 再生中のBGMIndexを取得
    /// </summary>
    /// <returns></returns>
    public int GetPlayingBGMIndex()
    {
        // With no music, 1 is returned rather than a sentinel. During a crossfade, the first entry
        // is the older, outgoing track.
        if(BgmList.Count <= 0) {
            // BGMが流れてない場合は１を返す
            return 1;
        }
        return BgmList.First ().index;
    }

    #endregion
}
