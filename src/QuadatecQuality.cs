/*
 * Applies a graphics tier at Start from the profile's HighGraphics flag. The high tier selects
 * quality level 1, gives every listed material the QuadatecHigh shader and enables the main
 * camera's ColorCorrectionCurves. The low tier selects level 0, gives the materials QuadatecLow,
 * deactivates the listed objects and disables the colour correction.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuadatecQuality : MonoBehaviour
{
public List<Material> QualityMaterials;
public List<GameObject> QualityGameObjects;
    public Shader QuadatecLow;
    public Shader QuadatecHigh;
    // Use this for initialization
    void Start()
    {
        int i = ProfileManager.Instance.Pstats.HighGraphics ? 1 : 2;
        print(i + string.Empty);
        if (i == 1)
            QuadatecHighQuality();
        else
            BitpixlowQuality();
    }
    void DisableGameObjects()
    {
        foreach (GameObject go in QualityGameObjects)
            go.SetActive(false);
        // Needs Camera.main to carry a ColorCorrectionCurves component.
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled = false;
    }
    void EnableGameObjects()
    {
        foreach (GameObject go in QualityGameObjects)
            go.SetActive(true);
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled = true;
    }

    /// <summary>
    /// Changing the shader on these Material assets affects every renderer that shares them.
    /// </summary>
    void ChangematerialLowShader()
    {
        foreach (Material material in QualityMaterials)
            material.shader = QuadatecLow;
    }

    void ChangematerialHighShader()
    {
        foreach (Material material in QualityMaterials)
            material.shader = QuadatecHigh;
    }

    void BitpixlowQuality()
    {
        QualitySettings.SetQualityLevel(0);
        ChangematerialLowShader();
        DisableGameObjects();
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled = false;
    }

    /// <summary>
    /// Leaves QualityGameObjects in whatever active state they already have, since
    /// EnableGameObjects is not called here.
    /// </summary>
    void QuadatecHighQuality()
    {
        QualitySettings.SetQualityLevel(1);
        ChangematerialHighShader();
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled = true;


    }
}
