/*
 * Shows one of three achievement row views by hiding all state objects, then enabling the one at a
 * fixed index.
 */
using UnityEngine;
using UnityEngine.UI;

public class IVAHolder : MonoBehaviour {

	public Image ProgressBar;
	public Text IAchivementHeader,IAchivementDescription,IARewardText;
	public Button IRewardButton;
	public Text IAClamRewardText;
	public GameObject[] States;
    public void IStateProgress()
    {
		DisableOb ();
		States [0].gameObject.SetActive (true);
    }
    public void IStateCompleted()
    {
		DisableOb ();
		ProgressBar.fillAmount = 1f;
		States [1].gameObject.SetActive (true);
	}
    public void IStateClaim()
    {
		DisableOb ();
		// The claim view shows only when signed in to the social platform or running in the
		// editor; otherwise all states stay hidden.
		if (Social.localUser.authenticated || Application.isEditor)
			States [2].gameObject.SetActive (true);
		else
			States [2].gameObject.SetActive (false);
	}
	internal void DisableOb()
	{
		foreach(var v in States)
			v.gameObject.SetActive (false);
	}
}
