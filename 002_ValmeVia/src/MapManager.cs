/*
 * Picks and loads the match map. GenerateMapID chooses the map ID by game mode, weighted by cup
 * count in PVP, then loads its info and picks a weighted element. It forces Empty during the guide
 * and sets windSpd and camera follow for MapBase to read. LoadMap then instantiates the prefab
 * named by mapInfo.art. S is assigned in Start, so that must have run before other code uses it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;

public class MapManager : MonoBehaviour {

	public static MapManager S;
	public Rect sideRect;
	private int MapID {
		get;set;
	}
	public ElementType EleID {
		get;set;
	}
	public MapInfoProperty mapInfo;
    public int windSpd;
	void Start(){
		S = this;
	}
	public int GenerateMapID(){
        MapID = 100;
		if (GameManager.S.gamemode == GameMode.PVP) {
			MapProperty prop = getMapPercentInfo();
			// Thresholds are cumulative: with {50, 80, 100}, a roll of 65 picks index 1. The +1
			// makes the roll range from 1 to the last threshold inclusive.
			int pcent = Random.Range (1, prop.mapPencent [prop.mapPencent.Count - 1] + 1);
			for (int i = 0; i < prop.mapPencent.Count; i++) {
				if (pcent <= prop.mapPencent [i]) {
					MapID = prop.mapIDs [i];
					break;
				}
			}
        }else if (GameManager.S.gamemode == GameMode.Balloon){
            MapID = 102;
        }else if (GameManager.S.gamemode == GameMode.DianJu){
            MapID = 110;
        }

		mapInfo = DataManager._mapInfoPropertyList [MapID];
		EleID = getElementInMap ();
		if (GameManager.S.needGuide) {
			EleID = ElementType.Empty;
        }
        if (EleID == ElementType.Wind){
            windSpd = -10;
        }else{
            windSpd = 0;
        }
        GameManager.S.isCameraFollow = mapInfo.follow;
		return MapID;
	}

	private ElementType getElementInMap(){
		int pcent = Random.Range (1, mapInfo.elePencent [mapInfo.elePencent.Count - 1] + 1);
		for (int i = 0; i < mapInfo.elePencent.Count; i++) {
			if (pcent <= mapInfo.elePencent [i]) {
				return (ElementType)mapInfo.eleIDs [i];
			}
		}
		return ElementType.Empty;
	}

	private MapProperty getMapPercentInfo(){
		int currCup = RecordDatas.S.GetCupNum ();
		int count = DataManager._mapPropertyList.Count;
		for(int i = 0;i < count;i ++){
			// Returns the first entry whose cup limit is at or above the current cups. If the
			// player is past all limits, the last entry is used.
			if (currCup <= DataManager._mapPropertyList [i].cup) {
				return DataManager._mapPropertyList [i];
			}
		}
		return DataManager._mapPropertyList [count - 1];
	}


	public void LoadMap(){
		GenerateMapID ();
		// Spans X -160 to 160 and Y -60 to 60.
		sideRect = new Rect (-160f,-60f,320f,120f);
		StartCoroutine (startLoadMap ());
	}

	private IEnumerator startLoadMap(){
		GameObject map = Instantiate (Resources.Load <GameObject> ("Prefabs/Maps/map"+mapInfo.art));
		map.transform.parent = transform;
		yield return null;
	}

}
