/*
 * Wraps a SimpleAnimation component, builds a map from clip names to state names, and plays states
 * by name with an instant cross-fade. Init runs from Start when a SimpleAnimation is assigned in
 * the Inspector, or from SetSimpleAnimation, and the _isInitialized flag makes it run at most
 * once. While the game is playing, changing _animationClip in the Inspector triggers OnValidate,
 * which adds the clip as a state if needed and switches to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleAnimationTest : MonoBehaviour
{
    [SerializeField]
    private SimpleAnimation _simpleAnimation;

    /// <summary>
    /// 登録したいAnimationClip
    /// </summary>
    [SerializeField]
    private AnimationClip _animationClip;

    /// <summary>
    /// レイアウトが変更される前に登録していたAnimationClip
    /// </summary>
    private AnimationClip _beforeAnimationClip;

    /// <summary>
    /// ゲームの再生前にレイアウト変更で_simpleAnimationをInitializeしないように
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// 登録したアニメーションを呼び出すために
    /// </summary>
    private Dictionary<string, string> _stateNameDict = new Dictionary<string, string>();
    /// <summary>
    /// Keys are clip names and values are state names, filled by Init and AddStateIfneeded.
    /// </summary>
    public Dictionary<string, string> StateNameDict
    {
        get { return _stateNameDict; }
    }

    void Start()
    {
        if (_simpleAnimation != null)
        {
            Init();
        }
    }

    /// <summary>
    /// SimpleAnimationを登録する
    /// </summary>
    public void SetSimpleAnimation(SimpleAnimation simpleAnimation)
    {
        // Init does nothing after its first run, so a component set later is stored but its states
        // are not added to the map.
        _simpleAnimation = simpleAnimation;
        Init();
    }

    /// <summary>
    /// SimpleAnimationComponentの初期化
    /// </summary>
    private void Init()
    {
        if (_isInitialized)
        {
            return;
        }
        _isInitialized = true;

        // Records the current clip so OnValidate reacts only to later changes.
        _beforeAnimationClip = _animationClip;

        foreach (var state in _simpleAnimation.GetStates())
        {
            // The indexer overwrites, so when clip names repeat the last state wins instead of
            // throwing.
            _stateNameDict[state.clip.name] = state.name;
        }
    }

    /// <summary>
    /// コンポーネントリセット時(インスペクターのReset呼び出し時)や
    /// インスペクターで処理が行われたときに実行
    /// </summary>
    private void OnValidate()
    {
        // ゲーム中のinspector変更でのみ実行する。
        if (!Application.isPlaying)
        {
            return;
        }

        // 変更が加わったコンポーネントが初期化されていて、変更前AnimationClipと今のAnimationClipが異なる場合にAddStateを呼ぶ
        if (_isInitialized && _beforeAnimationClip != _animationClip)
        {
            AddStateIfneeded();
            _beforeAnimationClip = _animationClip;
        }
    }

    public void Change(string stateName)
    {
        if (_simpleAnimation == null)
        {
            Debug.LogError("_simpleAnimationがありません!");
            return;
        }
        if (_simpleAnimation.GetState(stateName) == null)
        {
            Debug.LogError(stateName + "というアニメーションがありません!");
            return;
        }
        // A fade time of 0 switches to the state immediately.
        _simpleAnimation.CrossFade(stateName, 0f);
    }

    /// <summary>
    /// 変更があったAnimationClipをAddState
    /// </summary>
    private void AddStateIfneeded()
    {
        if (_animationClip == null)
        {
            return;
        }
        var stateName = _animationClip.name;
        // The state is named after the clip, so an existing state with that name is reused, and
        // Change plays it either way.
        if (_simpleAnimation.GetState(stateName) == null)
        {
            _simpleAnimation.AddState(_animationClip, stateName);
            _stateNameDict[_animationClip.name] = stateName;
        }
        Change(stateName);
    }
}
