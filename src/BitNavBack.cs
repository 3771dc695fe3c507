using UnityEngine;
using UnityEngine.UI;

///\Script needed to press back and simulates a click on the back button again and again.
public class BitNavBack : MonoBehaviour
{
    Button CurrentButton;

    void Awake()
    {
        CurrentButton = GetComponent<Button>(); /// Storing the Component in a variable so that lookup is fast.
    }

    /// <summary>
    /// Select and OnSelect(null) show the selected state. onClick.Invoke then runs the listeners
    /// directly, without a pointer event.
    /// </summary>
    public void ClickMe()
    {
        CurrentButton.Select();
        CurrentButton.OnSelect(null);
        CurrentButton.onClick.Invoke();        
    }
}
