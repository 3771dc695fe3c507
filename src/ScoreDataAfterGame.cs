using UnityEngine;
using UnityEngine.UI;

public class ScoreDataAfterGame : MonoBehaviour
{
    public Text PlayerName;
    public Text PlayerGoals;

    public bool IsMVP;

    public Image IMG_MVP;

    // Start is called before the first frame update
    void Start()
    {
        // The MVP badge is only switched on, never off, so IsMVP must be set before Start runs.
        if (IsMVP)
        {
            IMG_MVP.enabled = true;
        }
    }

}
