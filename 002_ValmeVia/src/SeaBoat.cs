/*
 * Moves a boat and keeps a player's parent transform and a weapon root placed on it. When a
 * role_Enter event carries a BasePlayer, an AI boat binds to the matching AI player, picks the AI
 * weapon root and offset, and starts drifting; FixedUpdate then copies the boat's position onto
 * both.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework;

public class SeaBoat : MonoBehaviour {


    public int bornx;
    public Transform playerTrans;
    public bool isAI;
    Transform weaponRoot;
    Vector3 weaponOffset;

    int offset = 10;

    // Use this for initialization
    void Start () {
        EventManager.S.addEventListener("role_Enter", RoleEnterEff);
    }

    void RoleEnterEff(string isIn, object cusObj = null) {
        BasePlayer player = cusObj as BasePlayer;

        // Past this check cusObj must be a BasePlayer, since player is used without a null test.
        if (isAI == false) {
            return;
        }

        if (player.isAi == isAI) {
            playerTrans = player.transform.parent;

            if (isAI) {
                weaponRoot = GameManager.S._weaponsAIRoot;
                weaponOffset = new Vector3(ConstantSet.weaponOffsetX, 0, 0);
                movex();
            }
            else
            {
                weaponRoot = GameManager.S._weaponsPlayRoot;
                weaponOffset = new Vector3(-ConstantSet.weaponOffsetX, 0, 0);
            }

            playerTrans.localPosition = transform.localPosition;
            weaponRoot.localPosition = transform.localPosition + weaponOffset;
        }
    }


    void movex(){
        // Kills any running tween, then moves linearly to bornx plus a random integer from -10 to
        // 9 over 1.6 to 2.2 seconds, waits 3 to 9 whole seconds, and repeats.
        transform.DOKill();
        transform.DOLocalMoveX(bornx + Random.Range(-offset, offset), Random.Range(1.6f,2.2f)).SetEase(Ease.Linear).OnComplete(() => {
            Invoke("movex", Random.Range(3, 10));
        });
    }


    void FixedUpdate() {

        if (isAI == false)
        {
            return;
        }

        if (playerTrans != null) {
            playerTrans.localPosition = transform.localPosition;
            weaponRoot.localPosition = transform.localPosition + weaponOffset;
        }
    }

}
