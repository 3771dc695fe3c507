/*
 * Once a scene other than index 0 is loaded, activates all child objects, detaches them from this
 * object, and disables itself.
 */
using UnityEngine;

public class SmartLevelLoader : MonoBehaviour 
{
	bool Control;
	void Start () 
	{
        print(QualitySettings.GetQualityLevel()+" ________________");
	}
	
	void LateUpdate () 
	{
		if(Application.loadedLevel!=0&&!Control)
		{
			for(int i=0;i<gameObject.transform.childCount;i++)
			 {
			   gameObject.transform.GetChild(i).gameObject.SetActive(true);
			 }
			 gameObject.transform.DetachChildren();
			 Control=true;
			 this.enabled=false;
		}

	}


}
