/*
 * Switches off Unity's logger at Awake when the serialized disable flag is set.
 */
using UnityEngine;

public class LoggerDisable : MonoBehaviour
{
	// ログ
	[SerializeField, Tooltip("ログ無効")]
	private bool disable = false;
	
	void Awake()
	{
		// ログ無効
		if( disable)
		{
			Debug.unityLogger.logEnabled = false;
		}
	}
}
