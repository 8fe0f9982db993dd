using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shutter that slides between closed (its placed position) and open (y = own height) through
/// RTMover. States ending in Idle mean the move has finished.
/// </summary>
public class UIShutter : MonoBehaviour
{
	public enum State
	{
		/// <summary>
		/// シャッター開き中
		/// </summary>
		Open,

		/// <summary>
		/// シャッター開き済み
		/// </summary>
		OpenIdle,

		/// <summary>
		/// シャッター閉まり中
		/// </summary>
		Close,

		/// <summary>
		/// シャッター閉まり済み
		/// </summary>
		CloseIdle,
	}

	/// <summary>
	/// シャッター動く時間
	/// </summary>
	public const float MoveTime = 0.5f;

	[SerializeField, Tooltip("シャッター")]
	private Image m_image = null;

	[SerializeField, Tooltip("移動")]
	private RTMover m_mover = null;

	[SerializeField, Tooltip("デフォルトのスプライト")]
	private Sprite m_defaultSprite = null;

	[SerializeField, Tooltip("閉店時のスプライト")]
	private Sprite m_closedSprite = null;

	/// <summary>
	/// shutter状態
	/// </summary>
	private State m_state = State.Close;

	/// <summary>
	/// シャッター開くときの目標座標
	/// </summary>
	private Vector3 m_openTargetPosition = Vector3.zero;

	/// <summary>
	/// シャッター閉まるときの目標座標(初期値はシャッターゲームオブジェクトの座標から)
	/// </summary>
	private Vector3 m_closeTargetPosition = Vector3.zero;

	/// <summary>
	/// シャッターが開いているかどうか
	/// </summary>
	public bool isOpened { get { return m_state == State.OpenIdle; } }

	/// <summary>
	/// シャッターが閉まっているかどうか
	/// </summary>
	public bool isClosed { get { return m_state == State.CloseIdle; } }

	private void Start()
	{
		RectTransform rt			= transform as RectTransform;
		Vector3 anchoredPosition	= rt.anchoredPosition3D;

		// The open target is one full rect height above the start, which moves the shutter fully
		// out of view.
		m_openTargetPosition		= new Vector3( anchoredPosition.x, rt.rect.height, anchoredPosition.z);
		// The closed position is where the object was placed in the scene.
		m_closeTargetPosition		= anchoredPosition;

		// 初期は閉めておく
		Close( 0.0f);
	}

	private void Update()
	{
		switch( m_state)
		{
		case State.Open:
			// 開き終わり
			if( m_mover.isMovedToTarget)
			{
				m_state = State.OpenIdle;
			}
			break;
		case State.Close:
			// 閉まり終わり
			if( m_mover.isMovedToTarget)
			{
				m_state = State.CloseIdle;
			}
			break;
		case State.OpenIdle:
		case State.CloseIdle:
		default:
			break;
		}
	}

	/// <summary>
	/// Shutter開く
	/// </summary>
	/// <param name="time">時間</param>
	public void Open( float time = MoveTime)
	{
		// A call mid-move retargets the mover from its current position. The sound plays on every
		// call.
		m_mover.StartMove( time, m_openTargetPosition);
		m_state = State.Open;

		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.Shutter);
	}

	/// <summary>
	/// Shutter閉める
	/// </summary>
	/// <param name="time">時間</param>
	public void Close( float time = MoveTime, bool isDefaultShutter = true)
	{
		// スプライト変更
		if( isDefaultShutter)
		{
			m_image.sprite = m_defaultSprite;
		}
		else
		{
			m_image.sprite = m_closedSprite;
		}

		m_mover.StartMove( time, m_closeTargetPosition);
		m_state = State.Close;

		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.Shutter);
	}
}
