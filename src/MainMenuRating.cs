/*
 * Counts main menu starts in the PlayerPrefs key "Rate" and, from the tenth start on, shows the
 * rating popup unless the profile's rateUs flag is set; Never sets that flag and saves it.
 */
using UnityEngine;

public class MainMenuRating : MonoBehaviour
{
	public GameObject ratingPopUp;
	private int rating;
	private static MainMenuRating _instance;

	// Use this for initialization
	void Start ()
	{
		rating = PlayerPrefs.GetInt ("Rate");
		rating++;
		PlayerPrefs.SetInt ("Rate", rating);


		if (rating >= 10) {
			if (!ProfileManager.Instance.Pstats.rateUs) {
				ratingPopUp.SetActive (true);
			}
		}
	}

	public static MainMenuRating Instance {
		get {
			return _instance;
		}
	}

	void Awake ()
	{
		_instance = this;
	}

	public void Never ()
	{
		ProfileManager.Instance.Pstats.rateUs = true;
		ProfileManager.Instance.SaveDataSingle (1);
	}
}
