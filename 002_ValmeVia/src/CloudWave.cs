/*
 * Bobs the object forever between local Y posupy and posdowny; each DOTween move's completion
 * callback starts the other, and movetime sets each leg's duration.
 */
using UnityEngine;
using DG.Tweening;

public class CloudWave : MonoBehaviour {
    public int posupy = 156;
    public int posdowny = 147;
    public float movetime = 2f;
    // Use this for initialization
    void Start () {
        CloudUp();
    }

    void CloudUp()
    {
        transform.DOLocalMoveY(posupy, movetime).OnComplete(() => {
            CloudDown();
        });
    }
    void CloudDown()
    {
        transform.DOLocalMoveY(posdowny, movetime).OnComplete(() => {
            CloudUp();
        });
    }
}
