/*
 * Plays the tip animation when enabled and disables itself after the length of the "rampageTime"
 * clip.
 */
using UnityEngine;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;

public class TipsEffect : MonoBehaviour
{
    [SerializeField]
    private Animation _tips;

    private void OnEnable()
    {
        if (_tips == null)
        {
            _tips = transform.GetComponent<Animation>();
        }
        _tips.Play();
        float _length = _tips.GetClip("rampageTime").length;
        CancelInvoke("AnimOver");
        Invoke("AnimOver", _length);
    }

    private void OnDisable()
    {
        CancelInvoke("AnimOver");
        // Fires on every disable, including the one from AnimOver, so in PVP listeners receive
        // false and then true.
        EventManager.S.dispatchEvent("rampageTime1", null, false);
    }

    private void AnimOver()
    {
        gameObject.SetActive(false);
        if (GameManager.S.gamemode == GameMode.PVP)
        {
            EventManager.S.dispatchEvent("rampageTime1", null, true);
        }
    }
}
