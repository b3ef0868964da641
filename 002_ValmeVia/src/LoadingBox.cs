using UnityEngine;

/// <summary>
/// The waiting box. Each Create call instantiates a new box under the object named Canvas; Destroy
/// removes it.
/// </summary>
public class LoadingBox
{
    private GameObject loadingBoxObj;

    /// <summary>
    /// Full box: the bg child covers the screen and keeps clicks off the panels below.
    /// </summary>
    public void Create()
    {
        Init(0, 0);
    }

    /// <summary>
    /// The box without its bg, placed at (x, y) on the canvas, so the panel below stays visible.
    /// </summary>
    public void CreateNoBgBox(int x, int y)
    {
        if (!Init(x, y))
        {
            return;
        }
        loadingBoxObj.transform.Find("bg").gameObject.SetActive(false);
    }

    public void Destroy()
    {
        if (loadingBoxObj != null)
        {
            MonoBehaviour.Destroy(loadingBoxObj);
            loadingBoxObj = null;
        }
    }

    private bool Init(int x, int y)
    {
        // With no Canvas in the scene nothing is shown.
        GameObject canvasObj = GameObject.Find("Canvas");
        if (canvasObj == null)
        {
            return false;
        }
        GameObject prefab = Resources.Load("Prefabs/UIItem/LoadingBox") as GameObject;
        GameObject obj = MonoBehaviour.Instantiate(prefab);
        obj.transform.SetParent(canvasObj.transform);
        obj.transform.localPosition = new Vector3(x, y, -5000);
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        loadingBoxObj = obj;
        return true;
    }
}
