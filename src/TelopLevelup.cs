/*
 * Plays the level-up telop as a state machine run from Update. StartLevelup queues AnimIn; when it
 * finishes, the hide-screen action runs and AnimOut starts. When AnimOut finishes, the end action
 * runs and the telop returns to Idle with the canvas hidden. A requested state waits in
 * m_nextState and takes effect at the start of the next Update, where m_isStateEdge marks that
 * frame for one-time setup.
 */
using UnityEngine;

public class TelopLevelup : MonoBehaviour
{
	/// <summary>
	/// 状態
	/// </summary>
	public enum State
	{
		/// <summary>
		/// なし
		/// </summary>
		None,

		/// <summary>
		/// アイドル
		/// </summary>
		Idle,

		/// <summary>
		/// アニメ再生(表示)
		/// </summary>
		AnimIn,

		/// <summary>
		/// アニメ再生(非表示)
		/// </summary>
		AnimOut,

	}

	/// <summary>
	/// アニメ名 Default
	/// </summary>
	private readonly string AnimIn = "Default";

	/// <summary>
	/// アニメ名 out
	/// </summary>
	private readonly string AnimOut = "out";

	[SerializeField, Tooltip("アニメーション")]
	private SimpleAnimation m_simpleAnimation = null;

	[SerializeField, Tooltip("キャンバスグループ")]
	private CanvasGroup m_canvasGroup = null;

	/// <summary>
	/// 現在の状態
	/// </summary>
	private State m_currState = State.None;

	/// <summary>
	/// 次の状態
	/// </summary>
	private State m_nextState = State.None;

	/// <summary>
	/// 状態が変わったタイミング用
	/// </summary>
	private bool m_isStateEdge = false;

	/// <summary>
	/// シャッター閉まるアクション
	/// </summary>
	private System.Action m_hideScreenAction = null;

	/// <summary>
	/// アニメ終了アクション
	/// </summary>
	private System.Action	m_endAnimAction = null;

	private void Start()
	{
		m_nextState = State.Idle;
	}
	private void Update()
	{
		m_isStateEdge = false;
		// None doubles as "no change pending", so it can never be requested as a target state.
		if( m_nextState != State.None)
		{
			m_currState = m_nextState;
			m_nextState = State.None;
			m_isStateEdge = true;
		}

		switch( m_currState)
		{
		case State.Idle:
			if( m_isStateEdge)
			{
				m_canvasGroup.alpha = 0.0f;
			}
			break;

		case State.AnimIn:
			if( m_isStateEdge)
			{
				m_simpleAnimation.Rewind( AnimIn);
				m_simpleAnimation.Play( AnimIn);
				// Alpha is raised only here and lowered only on entering Idle, so the telop stays
				// visible through AnimOut.
				m_canvasGroup.alpha = 1.0f;
			}

			// アニメ終了
			if( !m_simpleAnimation.IsPlaying( AnimIn))
			{
				if( m_hideScreenAction != null)
				{
					m_hideScreenAction();
					// Each action is cleared after one call, so it fires once per StartLevelup.
					m_hideScreenAction = null;
				}

				m_nextState = State.AnimOut;
			}
			break;

		case State.AnimOut:
			if( m_isStateEdge)
			{
				m_simpleAnimation.Rewind( AnimOut);
				m_simpleAnimation.Play( AnimOut);
			}

			// アニメ終了
			if( !m_simpleAnimation.IsPlaying( AnimOut))
			{
				if( m_endAnimAction != null)
				{
					m_endAnimAction();
					m_endAnimAction = null;
				}

				m_nextState = State.Idle;
			}
			break;

		}
	}

	/// <summary>
	/// レベルアップ演出開始
	/// </summary>
	/// <param name="hideScreenAction">シャッター閉まる処理アクション</param>
	/// <param name="endAnimAction">アニメ終了アクション</param>
	public void StartLevelup( System.Action hideScreenAction, System.Action endAnimAction)
	{
		m_hideScreenAction	= hideScreenAction;
		m_endAnimAction		= endAnimAction;
		// Calling again mid-animation restarts from AnimIn on the next frame and replaces both
		// pending actions.
		m_nextState			= State.AnimIn;
	}
}
