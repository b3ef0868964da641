/*
 * Holds ten role-card transforms and re-parents itself under a given transform, zeroing local
 * position and rotation with unit scale.
 */
using UnityEngine;

public class RoleCardGroup : MonoBehaviour
{
    [SerializeField]
    public Transform[] roleCardTrans = new Transform[10];

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
    }
}
