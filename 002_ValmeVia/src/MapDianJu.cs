/*
 * Map that adds a second camera view driven by KEY_SHOW_HIDE_SECOND_CAMERA. "show" creates the
 * SecondCam UI once on the canvas and grows it to full size, and any other string shrinks it to
 * zero. Teardown destroys it before the base cleanup.
 */
using DG.Tweening;
using UnityEngine;

public class MapDianJu : MapBase {
    private GameObject secCam;
	public override void Start () {
		base.Start();
        EventManager.S.addEventListener("KEY_SHOW_HIDE_SECOND_CAMERA",showHideCamera);
	}

	private void showHideCamera(string str, object obj){
        if (str == "show"){
            if (secCam == null){
                secCam = Instantiate(Resources.Load<GameObject>("Prefabs/UI/SecondCam"));
                secCam.transform.parent = UIManager.S._CanvasTrans;
                secCam.transform.localScale = Vector3.one * 0.1f;
                secCam.transform.localPosition = new Vector3(667,-375,0);
            }
            secCam.transform.DOScale(Vector3.one,0.3f);
        }else{
            outCam();
        }
    }

    private void outCam(){
        if(secCam != null){
            // The view is only scaled to zero, not destroyed, so a later "show" reuses it.
            secCam.transform.DOScale(Vector3.zero,0.2f);
        }
    }

    override public void OnDestroy() {
        EventManager.S.removeEventListener("KEY_SHOW_HIDE_SECOND_CAMERA",showHideCamera);
        Destroy(secCam);
        secCam = null;
        base.OnDestroy();
    }
}
