/*
 * Stores a language code in player preferences and rewrites registered UI texts from per-language
 * key/value tables. Start may show a language picker once, then applies the stored language;
 * SelectLang saves a new code and applies it again. DynamicString maps free text through the
 * additional tables, and StartProceess fills the first additional table one key at a time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class LocalizationLang : MonoBehaviour {

	public string ImportKeyValuePair,ExportKeyValuePair;
	[Serializable]
	public class LocalizationSubClass
	{
		public string key;
		public string OrignalText;
		public Text TargetText;
	}
	[Serializable]
	public class LocalizationParent
	{
		public List <LocalizationSubClass> LocParentHolder = new List<LocalizationSubClass>();
    }
	public LocalizationParent ChildInstance = new LocalizationParent();

	[Serializable]
	public class LanguageCell
	{
		public string key,LocalString;
	}
	[Serializable]
	public class LanguageHolderParent
	{
		public string LanguageTitle,LangShotID;
		public List <LanguageCell> IKeyValueList = new List <LanguageCell>();
	}
	[Serializable]
	public class ExportingData
	{
		public string LangId;
       public  Fileinformation FileMode;
		public string FileIdentifier;
		public List <LanguageCell> Mystrings = new List <LanguageCell>();
	}
	public List <LanguageHolderParent> BitLocalization = new List<LanguageHolderParent>();
	public List <LanguageHolderParent> BitAdditional = new List <LanguageHolderParent>();
    public string LangID=string.Empty;
    public string MyLanguageID
    {
        get
        {
            // Every read reloads LangID from preferences, with "en" as the default, so the field
            // only mirrors the stored value.
            LangID = PlayerPrefs.GetString("Lang", "en");
			return LangID;
        }
        set
        {
            LangID = value;
            PlayerPrefs.SetString("Lang", LangID);
        }
    }
	public enum Fileinformation
	{
        FileMode_Add  ,
        FileMode_Replace
	}
	
	public ExportingData BitKeyValuePair;
	public static LocalizationParent ChildInstanceTemp;

	public static LocalizationLang Instance;
	private void Awake()
	{
		Instance = this;
	}
	[Serializable]
	public class Selector
	{
		public GameObject Selected;
		public string Lanid;
	}
	public List<Selector> SelectedLan = new List<Selector>();
	public GameObject ChooseLanguage;
	void Start()
	{
		// The picker shows at most once, because the askLanguage flag is set as it opens and later
		// starts skip it.
		if (SceneManager.GetActiveScene ().buildIndex == 1 && 
			PlayerPrefs.GetInt("askLanguage",0)==0 &&ChooseLanguage!=null)
		{
			PlayerPrefs.SetInt("askLanguage",1);
			ChooseLanguage.SetActive(true);
		}
		InitializeLanguage();
    }

    public void SelectLang(string Lang)
	{
		if (SelectedLan.Count > 0)
		foreach (var v in SelectedLan) {
				if (v.Lanid == Lang)
				{v.Selected.SetActive(true);
				}
			else v.Selected.SetActive(false);
				}
		MyLanguageID = Lang;
        InitializeLanguage();

    }

    /// <summary>
    /// Only the first main table whose short id equals the current code is applied; with no match,
    /// texts stay as they are.
    /// </summary>
    public void InitializeLanguage()
    {
        foreach (LanguageHolderParent ihm in BitLocalization)
        {
            if (ihm.LangShotID == MyLanguageID)
            {
				
				
				// An exception ends the pass silently, so the texts after it keep their old
				// values.
				try {
              if(SelectedLan.Count>0)
                    foreach (var v in SelectedLan) {
                        if (v.Lanid == MyLanguageID)
                        {v.Selected.SetActive(true);

                    }
                    else v.Selected.SetActive(false);
                        }
	foreach (LocalizationSubClass ihm1 in ChildInstance.LocParentHolder) {
							if (ihm1.TargetText != null) {
										// Entries marked "ext" are first set from an additional
										// table, but the main-table lookup below still runs, and a
										// match there overwrites that value.
										if (ihm1.OrignalText == "ext") {
											foreach (LanguageHolderParent extH in BitAdditional)
											{
												if(extH.LangShotID == MyLanguageID)
												{
													foreach(LanguageCell ext in extH.IKeyValueList)
														{
															if(ext.key == ihm1.key)
															{
																ihm1.TargetText.text = ext.LocalString;
																break;
														}
												}
											}
										}
									}
                                
                                
								foreach (LanguageCell ihin in ihm.IKeyValueList) {
												if (ihm1.key == ihin.key) {
													ihm1.TargetText.text = ihin.LocalString;
															break;
													}
											
									}
									
								}
									}
							}
				catch (Exception) {}
  break;
            }
        }
    }

	public string DynamicString(string mystring)
	{
		try
		{if (MyLanguageID == "en")
				return mystring;
				else if (BitAdditional.Count > 0)
				{
			  // Find returns null when no additional table matches the code; the exception that
			  // follows is caught, and the input comes back unchanged.
			  foreach (LanguageCell cell in BitAdditional.Find (X => X.LangShotID == MyLanguageID).IKeyValueList) {

						// A key matches when the text contains it and their lengths differ by less
						// than six, e.g. key "Score" (5) matches "Score: 10" (9) but not a
						// 12-character text.
						if (mystring.Contains (cell.key) && Mathf.Abs (mystring.Length -cell.key.Length) <6 ) {
							return cell.LocalString;
						}
					}
					return mystring;
				}
				else
					return mystring;
		}
		catch(Exception) {
				return mystring;
		}
	}





	public void StartConvert()
    {
        StartCoroutine(StartProceess());
    }
    public IEnumerator StartProceess()
    {

        foreach (LanguageCell xx in BitAdditional[0].IKeyValueList )
        {

            BitTranslate.OrignalText = xx.key;
            BitTranslate.Instance.Convert();

            // Polls each frame until TranslatedText is non-empty, then copies it into the current
            // entry.
            yield return new WaitWhile(() => BitTranslate.TranslatedText == string.Empty);
            xx.LocalString = BitTranslate.TranslatedText;
        }

       
        yield return null;
    }
}
