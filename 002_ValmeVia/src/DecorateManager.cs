/*
 * Spawns and recycles decorative objects from the "Decorate" pool. SpawnDecorate builds a batch of
 * DecorateItem flights from start to target, optionally scatters their midpoints, then sorts them
 * and staggers their durations. It counts finishes to fire the first-item and all-done callbacks.
 * BombCoin, GrassFly and BombFire spawn coin, grass and fire objects that drive themselves, and
 * wire their despawn callback back to RecycleDecorateItem.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using ValmeVia.Framework.EnumSet;

public class DecorateManager
{
    private static SpawnPool _poolM;
    /// <summary>
    /// The pool is looked up from PoolManager on first use and cached afterwards.
    /// </summary>
    public static SpawnPool decorateSpawnPool
    {
        get
        {
            if (_poolM == null)
            {
                _poolM = PoolManager.Pools["Decorate"];
            }
            return _poolM;
        }
    }

	public static void SpawnDecorate(DecorateState decorateState,int num, Transform parent, Vector3 startPos, Vector3 targetPos, float randomRadius = 0, System.Action onFirstItemFinish = null, System.Action onFinish = null,int roleId=0)
    {
		// For example, asking for 20 coins spawns 15, asking for 20 cards spawns 10, and asking
		// for 0 of anything spawns 1.
		int maxNum = decorateState == DecorateState.DecorateCoin ? 15 : 10;
        num = Mathf.Clamp(num, 1, maxNum);
        // Every item's callback shares this counter, so the first finish fires onFirstItemFinish
        // and the finish that reaches the clamped num fires onFinish.
        int finishCount = 0;
        List<DecorateItem> itemList = new List<DecorateItem>();
        for (int i = 0; i < num; i++)
        {
			Transform itemTrans = decorateSpawnPool.Spawn(decorateState.ToString(), parent);
            Vector2 middlePos;
            if (randomRadius > 0)
            {
                middlePos = GetItemMiddlePos(itemList, startPos, randomRadius, 0);
            }
            else
            {
                middlePos = new Vector2(startPos.x, startPos.y);
            }
			// The midpoint takes the target's z, so the pop-out leg is skipped only when no radius
			// is used and the start and target depths match.
			DecorateItem decorateItem = new DecorateItem(itemTrans, startPos, new Vector3(middlePos.x, middlePos.y, targetPos.z), targetPos, delegate(Transform trans)
            {
                finishCount++;
                if (finishCount == 1 && onFirstItemFinish != null)
                {
                    onFirstItemFinish();
                }
                if (finishCount == num && onFinish != null)
                {
                    onFinish();
                }
                RecycleDecorateItem(trans);
            });
			if(decorateState == DecorateState.DecorateCard&&roleId>0){
				//实例化角色卡片
				RoleCardBase card = itemTrans.GetComponent<RoleCardBase>();
				card.SetData(roleId);
			}
            itemList.Add(decorateItem);
        }
        if (randomRadius > 0)
        {
            // Items whose midpoint lies nearest the target come first and so get the shortest
            // flights.
            itemList.Sort(CompareDistance);
        }
		float startInterval = 0;
		if(decorateState == DecorateState.DecorateCard){
			startInterval=0.5f;
		}else{
			startInterval=0.3f;
		}
        for (int i = 0; i < itemList.Count; i++)
        {
            // Durations grow by 0.05 s per item, so three coins fly for 0.3, 0.35 and 0.4 s, while
            // cards start at 0.5 s.
            itemList[i].StartMove(startInterval + 0.05f * i);
        }
    }
    /// <summary>
    /// 获取随机位置
    /// </summary>
    /// <param name="itemList"></param>
    /// <param name="startPos"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    static Vector3 GetItemMiddlePos(List<DecorateItem> itemList, Vector3 startPos, float radius,int count)
    {
        // Uses rejection sampling: a point in the circle is redrawn when it falls within about
        // 0.71 of the start or 0.55 of an existing midpoint, and after 20 redraws the last point
        // is accepted as is. Only x and y are set.
        Vector2 v = Random.insideUnitCircle * radius;
        Vector2 ret = new Vector2(startPos.x + v.x, startPos.y + v.y);
        if (count < 20)
        {
            Vector2 v1 = ret - new Vector2(startPos.x, startPos.y);
            if (v1.sqrMagnitude < 0.5f)
            {
                return GetItemMiddlePos(itemList, startPos, radius,count=count+1);
            }
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            if (count < 20)
            {
                Vector2 v2 = ret - new Vector2(itemList[i].GetMiddlePos().x, itemList[i].GetMiddlePos().y);
                if (v2.sqrMagnitude < 0.3f)
                {
                    return GetItemMiddlePos(itemList, startPos, radius, count = count + 1);
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// 按照到目标位置的距离长短排序
    /// </summary>
    /// <param name="d1"></param>
    /// <param name="d2"></param>
    /// <returns></returns>
    static int CompareDistance(DecorateItem d1, DecorateItem d2)
    {
        // Squared distances give the same order as real distances without taking square roots.
        float f1 = Vector3.SqrMagnitude(d1.GetMiddlePos() - d1.GetTargetPos());
        float f2 = Vector3.SqrMagnitude(d2.GetMiddlePos() - d2.GetTargetPos());
        return f1.CompareTo(f2);
    }
    /// <summary>
    /// 回收装饰物
    /// </summary>
    /// <param name="trans"></param>
    static void RecycleDecorateItem(Transform trans)
    {
        decorateSpawnPool.Despawn(trans);
    }
    public static void RecycleAll()
    {
        // Returns every object spawned from the Decorate pool at once, whatever its animation
        // state.
        decorateSpawnPool.DespawnAll();
    }

	public static int BombCoin(Vector3 pos){
		// Integer Random.Range excludes its upper bound, so this spawns 1 to 5 coins.
		int coinnum = UnityEngine.Random.Range(1,6);
		for(int i = 0;i<coinnum;i++){
			Transform itemTrans = decorateSpawnPool.Spawn("Coins", decorateSpawnPool.transform);
			itemTrans.localScale = Vector3.one;
			itemTrans.gameObject.SetActive(true);
			itemTrans.localRotation = Quaternion.identity;
			DecorateCoin coin = itemTrans.GetComponent<DecorateCoin>();
			coin._DespawnAct=RecycleDecorateItem;
			coin.Reset(pos);
		}
		return coinnum;
	}

	public static int GrassFly(Vector3 pos){
		int num = 1;
		for(int i = 0;i<num;i++){
			Transform itemTrans = decorateSpawnPool.Spawn("Grass", decorateSpawnPool.transform);
			itemTrans.localScale = Vector3.one;
			itemTrans.gameObject.SetActive(true);
			itemTrans.localRotation = Quaternion.identity;
			DecorateGrass grass = itemTrans.GetComponent<DecorateGrass>();
			grass._DespawnAct=RecycleDecorateItem;
			grass.Reset(pos);
		}
		return num;
	}

	public static DecorateFire BombFire(Vector3 pos,float time,int dmg,BasePlayer attach){
		int num = 1;
		// The loop runs once and returns the single fire it spawns.
		for(int i = 0;i<num;i++){
			Transform itemTrans = decorateSpawnPool.Spawn("Fire", decorateSpawnPool.transform);
			itemTrans.localScale = Vector3.one;
			itemTrans.gameObject.SetActive(true);
			itemTrans.localRotation = Quaternion.identity;
			DecorateFire fire = itemTrans.GetComponent<DecorateFire>();
			fire._DespawnAct=RecycleDecorateItem;
			fire.Reset(pos,time,dmg,attach);
			return fire;
		}
		return null;
	}
}
