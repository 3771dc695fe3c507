/*
 * Records which numbered zone a 2D trigger last entered: each entering collider's object name is
 * searched for the digits 1 to 7 in ascending order, and the first match becomes CurrentAward,
 * while a name with none of them resets it to 0.
 */
using UnityEngine;

public class AwardDetector : MonoBehaviour
{
    /// <summary>
    /// Holds 0 until the first trigger entry.
    /// </summary>
    public int CurrentAward;
    // Use this for initialization
    void Start()
    {
        print("GOT S7 e7 leaked online");
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Lower digits are tested first, so a name like "Zone 27" yields 2, not 7.
        if (other.gameObject.name.Contains("1"))
        {
            CurrentAward = 1;
        } else if (other.gameObject.name.Contains("2"))
        {
            CurrentAward = 2;
        } else if (other.gameObject.name.Contains("3"))
        {
            CurrentAward = 3;
        } else if (other.gameObject.name.Contains("4"))
        {
            CurrentAward = 4;
        } else if (other.gameObject.name.Contains("5"))
        {
            CurrentAward = 5;
        } else if (other.gameObject.name.Contains("6"))
        {
            CurrentAward = 6;
        } else if (other.gameObject.name.Contains("7"))
        {
            CurrentAward = 7;
        } else
        {
            CurrentAward = 0;
        }
    }
}
