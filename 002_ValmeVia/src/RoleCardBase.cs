/*
 * Base for role cards: SetData stores the id, names the GameObject after it and shows the role's
 * head image at native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoleCardBase : MonoBehaviour
{

    [SerializeField]
    protected Image roleImg;

    [SerializeField]
    protected Image roleBgImg;

    private int roleId;

    public int GetRoleId()
    {
        return roleId;
    }

    public void SetData(int _roleId)
    {
        roleId = _roleId;
        roleId = _roleId;
        name = roleId.ToString();
        roleImg.sprite = Resources.Load<Sprite>(DataManager._playerPropertyList[roleId].headImgPath);
        roleImg.SetNativeSize();
    }
}
