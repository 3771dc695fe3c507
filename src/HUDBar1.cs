/*
 * Shows a name tag over players owned by others. The tag is colored by team and follows the object
 * on screen while its renderer is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public class HUDBar1 : Photon.MonoBehaviour
{
    [SerializeField]
    private GameObject HUDPrefab;

    private GameObject hudbar;
    private Canvas canvas;
    private Image bg;
    private Text playername;
    private Renderer selfRenderer;
    private float HUDBarOffset = 4f;



    void Awake()
    {
        if (!photonView.isMine)
        {
            canvas = GameObject.Find("HUDCanvas").GetComponent<Canvas>();
            hudbar = Instantiate(HUDPrefab);
            hudbar.transform.SetParent(canvas.transform, false);
            bg = hudbar.GetComponent<Image>();
            // The label is read from the prefab's first child.
            playername = hudbar.transform.GetChild(0).gameObject.GetComponent<Text>();
            selfRenderer = GetComponentInChildren<Renderer>();

            playername.text = photonView.owner.name;
            // Blue owners get translucent blue; any other team gets translucent orange.
            if(photonView.owner.GetTeam() == PunTeams.Team.blue)
            {
                bg.color = new Color32(0, 0, 255, 100);
            }
            else
            {
                bg.color = new Color32(255, 165, 0, 100);
            }
        }
        else
        {
            // The player's own object needs no tag, so only this component is removed. OnDestroy
            // then finds no tag.
            Destroy(this);
        }
    }

    void Update()
    {
        if (selfRenderer.isVisible)
        {
            // A point 4 units above the object is projected to screen space.
            Vector3 HUDPosition = new Vector3(transform.position.x, transform.position.y + HUDBarOffset, transform.position.z);
            Vector3 HUDScreenPosition = Camera.main.WorldToScreenPoint(HUDPosition);
            hudbar.transform.position = new Vector3(HUDScreenPosition.x, HUDScreenPosition.y, HUDScreenPosition.z);

            hudbar.SetActive(true);  
        }
        else
        {
            hudbar.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Unity's bool conversion of the object also covers a tag that was never created.
        if ((bool)hudbar)
        {
            Destroy(hudbar);
        }
    }
}
