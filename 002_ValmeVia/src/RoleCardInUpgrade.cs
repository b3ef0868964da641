/*
 * A role card in the upgrade screen's scrolling list. Init binds it to a role id, a ScrollRect and
 * a click callback, then draws the level, greys out roles not owned, and sets the new or upgrade
 * badge from RecordDatas. Drags on the card go to the ScrollRect and block clicks until the drag
 * ends, so a swipe does not select the card. A click runs the callback, then clears the role's new
 * flag and redraws the badges. Code outside this class attaches a BasePlayer and a weapon list;
 * PlayAnimation and the weapon methods need them to be set first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Public.UI;
using ValmeVia.Framework;

public class RoleCardInUpgrade : RoleCardBase
{
	[SerializeField]
	private Image lightImg;
	[SerializeField]
	private GameObject levelObj;
	[SerializeField]
	private Text levelTxt;
	[SerializeField]
	private GameObject newObj;
	[SerializeField]
	private GameObject upgradeObj;

	private Action<RoleCardInUpgrade> onClick;
	private ScrollRect scrollRect;
	private BasePlayer basePlayer;
	private List<WeaponKnife3D> baseWeapon;

	/// <summary>
	/// Unselected cards are scaled to 90% in x and y. Selected cards return to full size.
	/// </summary>
	private Vector3 disSelectedScale = new Vector3(0.9f, 0.9f, 1f);
	private Vector3 selectedScale = Vector3.one;
	/// <summary>
	/// Set false from the start of a drag until its end, so releasing the pointer after a scroll
	/// does not count as a click.
	/// </summary>
	private bool canClick = true;

	/// <summary>
	/// 初始化
	/// </summary>
	public void Init(int _roleId, ScrollRect _scrollRect, Action<RoleCardInUpgrade> _onClick)
	{
		SetData(_roleId);
		levelTxt.text = RecordDatas.S.GetRoleLevel(_roleId).ToString();
		// Init always starts the card unselected. UpdateCardInfo leaves the selection as it is.
		SetSelected(false);
		if (RecordDatas.S.HasRole(_roleId))
		{
			MaterialManager.SetNormalMat(roleImg);
			MaterialManager.SetNormalMat(roleBgImg);
			levelObj.SetActive(true);
		}
		else
		{
			MaterialManager.SetGrayMat(roleImg);
			MaterialManager.SetGrayMat(roleBgImg);
			levelObj.SetActive(false);
		}
		SetTips();
		scrollRect = _scrollRect;
		onClick = _onClick;
		// The handlers are assigned with =, so calling Init again replaces them rather than adding
		// more.
		EventTriggerListener.Get(gameObject).onClick = OnClick;
		EventTriggerListener.Get(gameObject).onDragBeginPointerEventData = OnBeginDrag;
		EventTriggerListener.Get(gameObject).onDragPointerEventData = OnDrag;
		EventTriggerListener.Get(gameObject).onDragEndPointerEventData = OnEndDrag;
	}

	public void UpdateCardInfo(int _roleId)
	{
		SetData(_roleId);
		levelTxt.text = RecordDatas.S.GetRoleLevel(_roleId).ToString();
		if (RecordDatas.S.HasRole(_roleId))
		{
			MaterialManager.SetNormalMat(roleImg);
			MaterialManager.SetNormalMat(roleBgImg);
			levelObj.SetActive(true);
		}
		else
		{
			MaterialManager.SetGrayMat(roleImg);
			MaterialManager.SetGrayMat(roleBgImg);
			levelObj.SetActive(false);
		}
		SetTips();
	}

	/// <summary>
	/// 设置是否升级
	/// </summary>
	private void SetTips()
	{
		// A role not owned shows neither badge. An owned new role shows only the new badge. Any
		// other owned role shows the upgrade badge when CanUpgradeRole allows it.
		if (RecordDatas.S.HasRole(GetRoleId()))
		{
			if (RecordDatas.S.IsNewRole(GetRoleId()))
			{
				newObj.SetActive(true);
				upgradeObj.SetActive(false);
			}
			else
			{
				newObj.SetActive(false);
				upgradeObj.SetActive(RecordDatas.S.CanUpgradeRole(GetRoleId(), -1));
			}
		}
		else
		{
			newObj.SetActive(false);
			upgradeObj.SetActive(false);
		}
	}

	/// <summary>
	/// 设置被选择
	/// </summary>
	public void SetSelected(bool selected)
	{
		if (selected)
		{
			lightImg.enabled = true;
			transform.localScale = selectedScale;
			return;
		}
		lightImg.enabled = false;
		transform.localScale = disSelectedScale;
	}

	private void OnClick(GameObject btn)
	{
		if (canClick)
		{
			AudioManager.S.PlayAudio("audio_UI_click", 0f);
			if (onClick != null)
			{
				// The callback runs before DeleteNewRole, so inside the callback RecordDatas still
				// marks the role as new.
				onClick(this);
			}
			RecordDatas.S.DeleteNewRole(GetRoleId());
			SetTips();
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		canClick = false;
		// Passes the drag on so the list still scrolls when the drag starts on a card.
		scrollRect.OnBeginDrag(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		canClick = false;
		scrollRect.OnDrag(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		canClick = true;
		scrollRect.OnEndDrag(eventData);
	}

	/// <summary>
	/// 返回单位基本动作
	/// </summary>
	public BasePlayer GetBasePlayer()
	{
		return this.basePlayer;
	}

	/// <summary>
	/// 设置单位基本动作
	/// </summary>
	public void SetBasePlayer(BasePlayer _basePlayer)
	{
		this.basePlayer = _basePlayer;
	}

	/// <summary>
	/// 播放动画
	/// </summary>
	public void PlayAnimation(ValmeVia.Framework.EnumSet.ObjState state)
	{
		this.basePlayer.SetState(state);
	}

	/// <summary>
	/// 返回武器特效
	/// </summary>
	public List<WeaponKnife3D> GetBaseWeapon()
	{
		return baseWeapon;
	}

	/// <summary>
	/// 设置武器特效
	/// </summary>
	public void SetBaseWeapon(List<WeaponKnife3D> _baseWeapon)
	{
		this.baseWeapon = _baseWeapon;
	}

	/// <summary>
	/// 设置武器特效是否显示
	/// </summary>
	public void SetWeaponActive(bool active)
	{
		for (int i = 0; i < baseWeapon.Count; i++)
		{
			baseWeapon[i].gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// 销毁武器
	/// </summary>
	public void DestroyWeapons()
	{
		for (int i = 0; i < baseWeapon.Count; i++)
		{
			// Only the weapon objects are destroyed. The list itself is not cleared and still
			// holds them until SetBaseWeapon replaces it.
			GameObject.Destroy(baseWeapon[i].gameObject);
		}
	}
}
