/*
 * Forwards animation-event calls made on this object to the assigned BasePlayer, and does nothing
 * while none is assigned.
 */
using UnityEngine;

public class ChildPlayer : MonoBehaviour {

    [SerializeField]BasePlayer _attachPlayer;

    void AnimEvent(int i=0)
    {
        if (_attachPlayer != null)
            _attachPlayer.AnimEvent(i);
    }

    void ExitDead()
    {
        if (_attachPlayer != null)
            _attachPlayer.ExitDead();
    }
}
