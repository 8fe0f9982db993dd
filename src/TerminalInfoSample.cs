/*
 * On start, fills a Text with the device ID, model, OS version and API level from TerminalInfo,
 * one per line, writing "NoSupport." for any string value that comes back null.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalInfoSample : MonoBehaviour
{
    #region プロパティ
    [SerializeField]
    [Tooltip("Text描画先")]
    Text outputText;

    #endregion

    // Startメソッドは最初のフレーム更新の前に呼び出されます
    private void Start()
    {
        // Clearing first means the appends below always start from an empty text.
        outputText.text = "";
        // ハードウェア固有のIDを取得
        var id = TerminalInfo.GetID();
        if (id != null)
        {
            outputText.text += "ID : " + id;
        }
        else
        {
            outputText.text += "ID : " + "NoSupport.";
        }

        outputText.text += "\n";

        var generation = TerminalInfo.GetGeneration();
        if (generation != null)
        {
            outputText.text += "Generation : " + generation;
        }
        else
        {
            outputText.text += "Generation : " + "NoSupport.";
        }

        outputText.text += "\n";

        var systemVersion = TerminalInfo.GetSystemVersion();
        if (systemVersion != null)
        {
            outputText.text += "SystemVersion : " + systemVersion;
        }
        else
        {
            outputText.text += "SystemVersion : " + "NoSupport.";
        }
        outputText.text += "\n";

        var apiLevel = TerminalInfo.GetAPILevel();
        // The API level is an int, so it has no null fallback.
        outputText.text += "API Level : " + apiLevel;
    }
}
