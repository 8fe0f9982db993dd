/*
 * Boot scene flow. Start loads the saved high score, marks the user check as finished and starts a
 * coroutine that waits for Unity's splash screen. Update polls both flags every frame, and once
 * both are set it reads the start-up flag, defaulting to true, into GameCommonManager.isFirst and
 * loads the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using External;

public class BootController : MonoBehaviour
{
    private bool m_isFinishUserCheck = false;
    private bool m_isFinishSplashScreen = false;

    // Start is called before the first frame update
    void Start()
    {
        LoadSaveData();
        CheckUser();
        WaitUnitySplashScreen();
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_isFinishUserCheck)
        {
            return;
        }

        if (!m_isFinishSplashScreen)
        {
            return;
        }

        // Clearing both flags keeps LoadNextScene from being called again on every following
        // frame.
        m_isFinishUserCheck = false;
        m_isFinishSplashScreen = false;

        GameCommonManager.instance.isFirst = EncryptedPlayerPrefs.LoadBool(AppDefine.KeyStartUp, true);
        SceneLoadManager.instance.LoadNextScene(SceneLoadManager.SceneTitle);
    }

    private void WaitUnitySplashScreen()
    {
        StartCoroutine(CoWaitUnitySplashScreen());
    }

    private IEnumerator CoWaitUnitySplashScreen()
    {
        Debug.Log("WaitUnitySplashScreen - Start");
        while (!SplashScreen.isFinished)
        {
            yield return null;
        }
        Debug.Log("WaitUnitySplashScreen - End");
        m_isFinishSplashScreen = true;
    }

    /// <summary>
    /// データロード
    /// </summary>
    private void LoadSaveData()
    {
        GameCommonManager.instance.LoadHighScore();
    }

    /// <summary>
    /// ユーザー情報のチェック
    /// </summary>
    private void CheckUser()
    {
        // Finishes synchronously, so only the splash screen wait delays the scene change.
        m_isFinishUserCheck = true;
    }

    /// <summary>
    /// ユーザー情報の作成
    /// </summary>
    private void CreateUser()
    {

    }
}
