/*
 * Base map setup shared by the map types. Start creates an element child node, spawns the element
 * prefab chosen by MapManager.S.EleID, and listens for KEY_LEAVE_MAP to remove the map. It then
 * either starts a 30-second wind flip cycle or may show the weather object. OnDestroy resets
 * global gravity and removes the listener.
 */
using UnityEngine;
using ValmeVia.Framework.EnumSet;
public class MapBase : MonoBehaviour {

    public GameObject element;
    [SerializeField]
    private GameObject _whetherObj;

    public virtual void Start () {
        element = new GameObject();
        element.transform.parent = transform;
        element.name = "element";

        EventManager.S.addEventListener("KEY_LEAVE_MAP",LeaveMap);
        makeElement();

        if (MapManager.S.windSpd != 0){
            InvokeRepeating("change_wind_dir", 1, 30);
        }else {
            UpDateWhether();
        }
	}

    private void initWeather(){
        if (MapManager.S.windSpd != 0){
            _whetherObj = Instantiate(Resources.Load<GameObject>("Prefabs/Maps/element/Scene_effect_007"));
            _whetherObj.transform.parent = element.transform;
        }
    }

    private void change_wind_dir(){
        // GenerateMapID starts wind at -10, so the first flip after 1 second makes it +10 and
        // shows effect 007. The next flip shows 006.
        MapManager.S.windSpd *= -1;
        if (_whetherObj != null)
        {
            Destroy(_whetherObj);
        }
        if (MapManager.S.windSpd > 0){
            _whetherObj = Instantiate(Resources.Load<GameObject>("Prefabs/Maps/element/Scene_effect_007"));
            _whetherObj.transform.parent = element.transform;
        }else if (MapManager.S.windSpd < 0){
            _whetherObj = Instantiate(Resources.Load<GameObject>("Prefabs/Maps/element/Scene_effect_006"));
            _whetherObj.transform.parent = element.transform;
        }
    }

    private void makeElement(){
        // Each index must equal its ElementType value. Index 0 is never loaded because of the
        // EleID > 0 test.
        string[] type = new string[]{
            string.Empty,"trash","grassblocks","fountain","birds","hidegrasses"
        };
        if (MapManager.S.EleID > 0){
            GameObject eleNode = Instantiate(Resources.Load<GameObject>("Prefabs/Maps/element/" + type[(int)MapManager.S.EleID]));
            eleNode.transform.parent = element.transform;
        }
    }

    private void LeaveMap(string isAi,object cusObj = null){
        Destroy(gameObject);
    }

    virtual public void OnDestroy() {
        Physics.gravity = new Vector3(0,-49.05f,0);
        EventManager.S.removeEventListener("KEY_LEAVE_MAP",LeaveMap);
    }

    public void UpDateWhether(){
        // Random.Range(0,100) returns 0–99, so only 96–99 pass, which is a 4% chance.
        if (_whetherObj != null && Random.Range(0,100) > 95){
            _whetherObj.SetActive(true);
        }
    }

}
