/*
 * Writes one player's profile number, name and score into three UI text fields, and logs any
 * exception instead of throwing it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class IPlayerData : MonoBehaviour
{
	public Text _IUserProfile;
	public Text _IUserName;
	public Text _IUserScore;
	public void IFillData(int t2d,string _name,string _score)
	{
		try
		{
			_IUserName.text = _name;
			_IUserScore.text = _score;
			_IUserProfile.text = t2d + string.Empty;

		}
		catch(Exception e)
		{
			Debug.Log("tesko Error at Ifill"+e.Message);
		}
	}

}
