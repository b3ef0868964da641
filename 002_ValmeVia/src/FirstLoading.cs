/*
 * Loads the KnifeVsKnife scene in the background with activation held back. Each frame it advances
 * a fill bar and a sword marker one step toward the load progress, and allows activation once both
 * have caught up.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FirstLoading : MonoBehaviour
{
    public Image bar;
    public Transform sword;
    private float loadingBfb;
    AsyncOperation mAsyncOperation;
    int mCurProgress;

    // Use this for initialization  
    void Start()
    {
        bar.fillAmount = 0.1f;
        // StartCoroutine runs LoadScene up to its first yield at once, so mAsyncOperation is set
        // before the first Update reads it.
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        mAsyncOperation = SceneManager.LoadSceneAsync("KnifeVsKnife");
        mAsyncOperation.allowSceneActivation = false;
        while (!mAsyncOperation.isDone && mAsyncOperation.progress < 0.8f)
        {
            yield return mAsyncOperation;
        }
    }

    // Update is called once per frame  
    void Update()
    {
        int mProgress = 0;
        // With activation held, progress stops at 0.9, so anything from 0.89 counts as 100. The
        // counter climbs one per frame up to 101. At 50 the fill is 0.25 and the sword sits at
        // 0.25*656-328 = -164.
        if (mAsyncOperation.progress < 0.89f)
        {
            mProgress = (int)(mAsyncOperation.progress * 100);
        }
        else
        {
            mProgress = 100;
        }


        if (mCurProgress <= mProgress)
        {
            mCurProgress++;
            var posMul = mCurProgress * 0.005f;
            float posX = ((posMul)*656) - 328;
            sword.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, -270);
            bar.fillAmount = mCurProgress * 0.005f;
        }
        else if (mProgress == 100)
        {
            mAsyncOperation.allowSceneActivation = true;
        }
    }
    void _Update()
    {
        if (Random.Range(0, 100) > 10)
        {
            loadingBfb += 0.01f;
        }
        if (loadingBfb >= 0.6)
        {
            loadingBfb = 0.6f;
        }
        float posX = loadingBfb * 656 - 328;
        sword.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, -270);
        bar.fillAmount = loadingBfb;
    }
}
