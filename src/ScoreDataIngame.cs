/*
 * Holds the UI pieces of one player's in-game scoreboard row. The two methods switch the row's
 * background color and border sprite to one team's look.
 */
using UnityEngine;
using UnityEngine.UI;
public class ScoreDataIngame : MonoBehaviour
{
    public Text PlayerName;
    public Text PlayerGoals;
    public Image BorderColor;
    public Sprite CarBL;
    public Image PlayerProfilePic;
    public Image PlayerBG;
    public Sprite BlueBorder; 
    public Sprite OrangeBorder;

    public Image PlayerPing;
    public Text PlayerPing_val;
    public Text Shots;
    public Text Saves;
    public Text Score;

    public bool Team;
    public Color OrangeColor;
    public Color BlueColor;

    public Image Mvp;

    public void ChangeTOblue()
    {
        this.PlayerBG.color = BlueColor;
        this.BorderColor.sprite = BlueBorder;
    }

    public void ChangeTOorange()
    { 
        this.PlayerBG.color = OrangeColor;
        this.BorderColor.sprite = OrangeBorder;
    }
}
