using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down once per second and shows the start text when the count reaches zero.
/// </summary>
public class UICountdownText : MonoBehaviour
{
	[SerializeField, Tooltip("カウントダウンの数字を表示するテキスト")]
	private Text m_countdownText = null;

	/// <summary>
	/// カウント終了中か
	/// </summary>
	public bool isEndCountdown { get { return m_timeInt == 0; } }

	/// <summary>
	/// カウントダウンタイム
	/// </summary>
	private float m_time = 0f;

	/// <summary>
	/// 表示用タイム
	/// </summary>
	private int m_timeInt = 0;

	private void Start()
	{
		
	}

	private void Update()
	{
		// 時間減算
		if( m_time > 0f)
		{
			m_time -= Time.deltaTime;
			// Flooring means the display holds each whole number for a full second. With count 3,
			// m_time starts at 4.0, shows 3 during 4.0 to 3.0, then 2, then 1, then the start text
			// during 1.0 to 0.0.
			m_timeInt = Mathf.FloorToInt( m_time);
			SetText( m_timeInt);

			// 0になったら「はじめ！」表示
			if( isEndCountdown)
			{
				SetText( "はじめ！");
			}

			// カウントダウン終了
			if( m_time < 0f)
			{
				// Once m_time drops below zero, the timer is pinned at zero so Update stops
				// counting, and the text is blanked.
				m_time = 0f;
				m_timeInt = 0;
				SetText( "");
			}
		}
	}

	/// <summary>
	/// カウントダウン開始
	/// </summary>
	/// <param name="count"></param>
	public void StartCountdown( int count)
	{
		// One extra second is added so the first number shown stays visible for a full second
		// before dropping.
		m_timeInt	= count + 1;
		m_time		= m_timeInt;
		SetText( count);
	}

	/// <summary>
	/// カウントダウンテキスト設定
	/// </summary>
	/// <param name="count"></param>
	private void SetText( int count)
	{
		SetText( count.ToString());
	}

	/// <summary>
	/// カウントダウンテキスト設定
	/// </summary>
	/// <param name="text"></param>
	private void SetText( string text)
	{
		m_countdownText.text = text;
	}
}
