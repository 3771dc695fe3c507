/*
 * Polls every 0.1 seconds and shows or hides a list of UI buttons according to the player's ready
 * state and team, reading SystemManager flags in a local game and Photon custom properties online.
 * Each ButtonProp pairs a button with a type and a ParityBool that picks which of two opposite
 * buttons is visible. PlayerStatus entries record the ready state in IsPlayerReady, and PlayerTeam
 * entries then read it. Online, _EnableReady is recomputed from every player's isReady property
 * before the buttons are updated.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SmartButton : MonoBehaviour
{
    public const bool _EnableTeamChangeButtonONline = false;
    /// <summary>
    /// Written by PlayerStatus entries and read by PlayerTeam entries; it persists between cycles,
    /// so a team entry listed before any status entry sees the previous cycle's value.
    /// </summary>
    bool IsPlayerReady;
    [System.Serializable]
    public class ButtonProp
    {
        public SmartButtonType SBT;
        /// <summary>
        /// Inverts the mapping for a button: in each branch below, true and false entries get
        /// opposite visibility, so a pair of buttons can swap places.
        /// </summary>
        public bool ParityBool;
        public Button TargetButton;
    }
    public enum SmartButtonType
    {
        PlayerStatus,
        PlayerTeam
    }

    /// <summary>
    /// Online, lets ready buttons show; it is recomputed only while in a room with more than one
    /// player or in the editor, and otherwise keeps its last value.
    /// </summary>
    public bool _EnableReady = true;
   public List<ButtonProp> TGT_LIST;
    void Awake()
    {
	
        // Calls UpdateCycle by name at once and then every 0.1 seconds; renaming that method stops
        // the polling without a compile error.
        InvokeRepeating("UpdateCycle", 0, .1f);
    }





    void UpdateCycle()
    {
        // Skips the whole cycle unless UI_Manager.Instance.CheckActive(4) returns true, leaving
        // every button as it was.
        if (!UI_Manager.Instance.CheckActive(4))
            return;
        if (UI_Manager.Instance._isLocalGame)
        {
            foreach (var item in TGT_LIST)
            {
                if (item.SBT == SmartButtonType.PlayerStatus)
                {
                    // Local game: with madReady set, ParityBool entries hide and the others show;
                    // the else branch reverses this.
                    if (SystemManager.Instance.madReady)
                    {
                        IsPlayerReady = true;
                        if (item.ParityBool == true)
                        {
                            item.TargetButton.gameObject.SetActive(false);
                        }
                        else
                        {
                            item.TargetButton.gameObject.SetActive(true);
                        }
                    }
                    else
                    {

                        IsPlayerReady = false;
                        if (item.ParityBool == true)
                        {
                            item.TargetButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            item.TargetButton.gameObject.SetActive(false);
                        }
                    }

                }
                 if (item.SBT == SmartButtonType.PlayerTeam)
                {
                        // madTeam chooses which of the two team buttons may show; the chosen one
                        // shows only while the player is not ready, and the other is hidden.
                        if (SystemManager.Instance.madTeam)
                        {

                            if (item.ParityBool)
                            {

                                item.TargetButton.gameObject.SetActive(false);
                            }
                            else
                            {
                                if (!IsPlayerReady)
                                {
                                    item.TargetButton.gameObject.SetActive(true);


                                }
                                else
                                {

                                    item.TargetButton.gameObject.SetActive(false);
                                }
                            }
                        }
                        else
                        {
                      

                            if (item.ParityBool)
                            {
                                if (!IsPlayerReady)
                                {
                                    item.TargetButton.gameObject.SetActive(true);


                                }
                                else
                                {
                                    item.TargetButton.gameObject.SetActive(false);
                                }

                            }
                            else
                            {

                                item.TargetButton.gameObject.SetActive(false);
                            }
                        }
                    
                }

            }
        }
        else
        {
            int ReadyNumber=0;
            if(PhotonNetwork.inRoom)
            {
                if(PhotonNetwork.room.PlayerCount>1||Application.isEditor)
                {
                    _EnableReady=true;
                   foreach (PhotonPlayer p in PhotonNetwork.playerList)
                    {
                        try
                        {
                            // A missing or unparseable isReady value throws and is caught, so that
                            // player is not counted as ready.
                            if (bool.Parse(p.CustomProperties["isReady"] + string.Empty) == true)
                            {
                                ReadyNumber++;
                            }
                        }
                        catch (System.Exception)
                        {
                            
                        }
                    }
                    // Ready stays enabled unless everyone is ready and the room is full; e.g. 3 of
                    // 4 slots filled, all 3 ready: 3 == 3 gives false, then 3 != 4 sets it back to
                    // true.
                    _EnableReady = PhotonNetwork.room.PlayerCount == ReadyNumber ? false : true;
                    if(!_EnableReady)
                    {
                      _EnableReady=  PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers ? false : true;
                    }
                }
            }
            foreach (var item in TGT_LIST)
            {
                if (item.SBT == SmartButtonType.PlayerStatus)
                {
                    string PlayerReady = PhotonNetwork.player.CustomProperties["isReady"] + string.Empty;
                    // A missing own isReady property counts as not ready.
                    if (PlayerReady == string.Empty)
                    {
                        PlayerReady =  false.ToString();
                    }
                    if (bool.Parse(PlayerReady) == true)
                    {
                        IsPlayerReady = true;
                        if (item.ParityBool == true)
                        {
                            item.TargetButton.gameObject.SetActive(false);
                        }
                        else
                        {
                            // When _EnableReady is false this button's visibility is left
                            // unchanged rather than hidden.
                            if (_EnableReady)
                            {
                                
                                item.TargetButton.gameObject.SetActive(true);
                            }
                        }
                    }
                    else
                    {

                        IsPlayerReady = false;
                        if (item.ParityBool == true&&_EnableReady)
                        {
                            item.TargetButton.gameObject.SetActive(true);
                        }
                        else
                        {
                          
                            item.TargetButton.gameObject.SetActive(false);
                        }
                    }

                }
                if (item.SBT == SmartButtonType.PlayerTeam)
                {
                   
                        // Online, team buttons are hidden on every cycle.
                        item.TargetButton.transform.gameObject.SetActive(false);
                   
                 

                }
            }
        }
    }}
