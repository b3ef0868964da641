/*
 * Animates a tutorial hand while GameManager.S.needSecondGuide is set. One second after enabling,
 * it repeatedly slides the hand from startp along dir, waiting a second between passes, and it
 * listens for "card_on_sit". The first such event swaps in a new start, angle and power and
 * restarts the slide. Each later event replaces the slide with an endless back-and-forth nudge at
 * a fixed spot. When the flag is clear on enable, the hand is stopped and hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework;

public class GuideSecondTip : MonoBehaviour {

    public Transform hand;

    private Vector3 startp;
    private Vector3 endp;
    private float angle;
    private Vector3 dir;       
    private float power = 600;
    private bool firstCard = true;
    // Use this for initialization
    void Start () {
		
	}
	
	void OnEnable(){
        if (GameManager.S.needSecondGuide)
        {
            // Cancelling first keeps a quick re-enable from queuing two pending init calls.
            CancelInvoke("init");
            Invoke("init",1);
            EventManager.S.addEventListener("card_on_sit", moleOnSit);
        }
        else
        {
            hand.DOKill();
            hand.gameObject.SetActive(false);            
        }
    }

    void OnDestroy()
    {
        EventManager.S.removeEventListener("card_on_sit", moleOnSit); 
    }

    void moleOnSit(string str, System.Object obj)
    {
        if(firstCard)
        {
            firstCard = false;            
            startp = new Vector3(170, 160);
            angle = 56;
            power = 960;
            dir = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad), 0);                        
            moveHand();                
        }
        else
        {
            CancelInvoke("moveHand");
            hand.DOKill();
            hand.localPosition = new Vector3(1050, 160, 0);
            hand.localEulerAngles = new Vector3(0,0,-90);
            hand.DOLocalMove(new Vector3(1100,160,0),1).SetLoops(-1,LoopType.Yoyo).OnComplete(delegate{
                if (!GameManager.S.needSecondGuide)
                {
                    hand.DOKill();
                    hand.gameObject.SetActive(false);            
                }
            });              
        }        
    }

    void init () {
        startp = new Vector3(200, 320);    
        angle = 60;            
        dir = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad), 0);    
        moveHand();
    }

    void moveHand()
    {
        CancelInvoke("moveHand");
        hand.DOKill();
        hand.localPosition = startp;
        hand.localEulerAngles = new Vector3(0,0,-angle+90);

        hand.DOKill();
        // The hand travels 6/7 of power along dir; with init's values (angle 60, power 600) dir is
        // about (0.866, 0.5), so it moves roughly (445, 257) from (200, 320).
        hand.DOLocalMove(startp + 6 * dir * power / 7, 1).OnComplete(delegate(){
            Invoke("moveHand",1);
        });
    }
}
