/*
 * Loops the object's scale between 0.975 and 1 forever, each DOTween completion callback starting
 * the opposite tween, with movetime per leg.
 */
using UnityEngine;
using DG.Tweening;

public class CloudShadowWave : MonoBehaviour {
    public float movetime = 2f;
    // Use this for initialization
    void Start () {
        CloudUp();
    }

    void CloudUp()
    {
       transform.DOScale(0.975f, movetime).OnComplete(() => {
            CloudDown();
        });
    }
    void CloudDown()
    {
        transform.DOScale(1f, movetime).OnComplete(() => {
            CloudUp();
        });
    }
}
