/*
 * Renders the camera into an offscreen RenderTexture, often smaller than the screen, and shows it
 * on a quad through a color-style material loaded from Resources. This allows the picture to be
 * color-corrected, drawn at reduced resolution, or both. Each Update compares a checksum of the
 * resolution slider and two checkboxes with the checksum stored at the last rebuild, and rebuilds
 * the texture when they differ. OnEnable also rebuilds one frame later. After a rebuild, the
 * material's color parameters come either from the custom setup list or from the prefab material
 * in directPrefabs at the enum's index.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ColorSetup : MonoBehaviour 
{
    public GameObject quad;
    public Camera cam;

    public Material[] directPrefabs;

    float resolution = -1;
    RenderTexture renderTexture;
    bool updateTexture;

    eColorSetupMaterial currentMaterial = eColorSetupMaterial._none_;
    int currentSettingsChecksum = 0;

    bool updateChangedCustomSetup = false;

    [System.NonSerialized]
    public static ColorSetup instance;

    public void Awake()
    {
        instance = this;
    }

    public void OnEnable()
    {
        StartCoroutine(OnEnableUpdateTexture());
    }

    public int GetChangedSettingsChecksum()
    {
        // Example: slider 0.5 with _ColorCorrect on gives 50 + 1000 = 1050. Slider changes that
        // truncate to the same hundredth produce no rebuild.
        int s = (int)(MUI_data.GetFloat(eSlider._ColorResolution) * 100);
        s += MUI_data.Get(eCheck._ColorCorrect) ? 1000 : 0;
        s += MUI_data.Get(eCheck._ColorAffectFog) ? 2000 : 0;
        return s;
    }

    public void Update()
    {
        if (currentSettingsChecksum != GetChangedSettingsChecksum())
            updateTexture = true;

        if (updateTexture)
        {
            updateTexture = false;
            UpdateTexture();
        }

        if (updateChangedCustomSetup)
        {
            updateChangedCustomSetup = false;
            UpdateMaterialParams();
        }

        if (CameraMovement.t && quad && quad.activeSelf)
        {
            // The dot product is clamped to zero or below, so only one half of the view directions
            // changes the gain. With unit vectors, the gain ranges from 3 down to 2.4.
            float DOT = Mathf.Min(0, Vector3.Dot(Weather.sunDir, CameraMovement.t.forward));
            quad.renderer.material.SetFloat("_gain", 3 - 0.6f * DOT * DOT);
        }
    }

    public IEnumerator OnEnableUpdateTexture()
    {
        // Waits one frame before building the texture.
        yield return null;
        UpdateTexture();
    }

    public bool UpdateTexture()
    {
        currentMaterial = Weather.colorSetupMaterial;
        currentSettingsChecksum = GetChangedSettingsChecksum();

        resolution = MUI_data.GetFloat(eSlider._ColorResolution);

        // A slider value of 1 or more, or a screen height of 400 or less, uses full resolution.
        if(resolution < 1 && Screen.height > 400)
        {
            // Maps the slider range [0,1) to [0.5,0.8). Example: slider 0.5 on a 1080-pixel-high
            // screen gives 0.65, which is 702 pixels.
            resolution = 0.5f + resolution * 0.3f;
            
            if(Screen.height * resolution < 320)
                resolution = Screen.height * 1.0f / 320.0f; // minimum 320px to see sun flares 
        }
        else
            resolution = 1;


        bool enable = MUI_data.Get(eCheck._ColorCorrect);

        if (currentMaterial == eColorSetupMaterial._none_)
            enable = false;

        // performance of color correction is +-independent from resolution (because we only scale fillrate, not vertex load, which is very low here)
        // also because we scale down, not up, we don't need the 3 layer shader, and expensive vertex rendering

        if(!enable && resolution < 1)
        {
            // With color correction off but downscaling wanted, the offscreen path stays on and
            // uses the _none_ material, so the smaller texture is still shown.
            enable = true;
            currentMaterial = eColorSetupMaterial._none_;
        }

        RenderTexture newRT = null;
        Material newMat = null;

        if (enable)
        {
            newMat = Resources.Load("COLOR_STYLE/" + currentMaterial.ToString()) as Material;

            // Releases the previous texture before allocating its replacement.
            if (renderTexture)
            { 
                renderTexture.Release();
                Destroy(renderTexture);
                renderTexture = null;
            }

            float h = resolution;

            newRT = new RenderTexture((int)(Screen.width * h), (int)(Screen.height * h), 24);

            if (newRT == null) // failsafe, to keep resolution low on devices which refuse to create higher res texture
            {
                // Example: 768/1080 gives about 0.71, while 768/2160 gives 0.36, which is clamped
                // to 0.4.
                resolution = Mathf.Clamp(768.0f / Screen.height, 0.4f, 1.0f);
                h = resolution;
                newRT = new RenderTexture((int)(Screen.width * h), (int)(Screen.height * h), 24);
            }
        }
       
        // If either the material failed to load or no texture was created, the else branch turns
        // the offscreen path off.
        if (newRT != null && newMat != null)
        {
            renderTexture = newRT;
            renderTexture.filterMode = FilterMode.Bilinear;

            newMat.SetTexture("_MainTex", renderTexture);

            cam.targetTexture = renderTexture;
            cam.clearFlags = CameraClearFlags.Nothing;

            quad.SetActive(true);
            quad.renderer.material = newMat;
            quad.renderer.material.SetFloat("_gain", 3);

            // The quad is 10 units high and as wide as the screen aspect allows. For example,
            // 1920x1080 gives a width of about 17.78.
            int cz = 10;

            quad.transform.localScale = quad.transform.localScale.SetY(cz);
            float vx = 1.0f * cz * Screen.width / Screen.height;
            quad.transform.localScale = quad.transform.localScale.SetX(vx);

            // The quad's material was just replaced, so its color parameters must be pushed again.
            UpdateMaterialParams();
        }
        else
        {
            cam.targetTexture = null;
            cam.clearFlags = CameraClearFlags.Skybox;

            quad.SetActive(false);

            if (renderTexture) // destroy this always else our color correction will be visible 
            {
                renderTexture.Release();
                Destroy(renderTexture);
                renderTexture = null;
            }

            // Keeps GetResolutionText and the input multiplier at full screen size.
            resolution = 1; // have to reset this when no colorcorrect 
        }

        MUI_Input.camera2ResolutionMul = resolution; // for touch triggers input to be on right pixels 
        return true;
    }

    public void OnChangedCustomSetup()
    {
        // The actual work is deferred to the next Update.
        updateChangedCustomSetup = true;
    }

    public void UpdateMaterialParams()
    {
        // Without a visible quad or with the _none_ style, there are no color parameters to set.
        if (!quad.activeSelf)
            return;

        if (currentMaterial == eColorSetupMaterial._none_)
            return;

        float[] vals = null;

        if (MUI_data.Get(eCheck._ColorCustomSetup))
        {
            int matIndex;

            // When the shared flag is set, each material gets its own entry at its enum index;
            // otherwise slot 0 is used.
            if (MUI_data.Get(eCheck._ColorCustomSetupShared))
                matIndex = (int)currentMaterial;
            else
                matIndex = 0;

            // If the list is missing or too short, the material keeps its current parameters.
            if(MUI_data.customColorSetup == null || matIndex >= MUI_data.customColorSetup.Count)
                return; // just in case

            vals = MUI_data.customColorSetup[matIndex];
        }
        else
        {
            vals = GetColorSetupValuesFromPrefab(currentMaterial);
        }

        SetupMaterialFromValues(quad.renderer.material, vals);
    }

    public float[] GetColorSetupValuesFromPrefab(eColorSetupMaterial mat)
    {
        // Layout: R, G, B for the h, m and s groups at indexes 0 to 8, saturation at 9, then
        // _ColorS red, green and blue at 10 to 12. An index past directPrefabs returns 13 zeros.
        float[] vals = new float[13];

        int x = (int)mat;

        if (x >= directPrefabs.Length)
            return vals;

        Material m = directPrefabs[x];

        vals[0] = m.GetFloat("Rh");
        vals[1] = m.GetFloat("Gh");
        vals[2] = m.GetFloat("Bh");

        vals[3] = m.GetFloat("Rm");
        vals[4] = m.GetFloat("Gm");
        vals[5] = m.GetFloat("Bm");

        vals[6] = m.GetFloat("Rs");
        vals[7] = m.GetFloat("Gs");
        vals[8] = m.GetFloat("Bs");

        vals[9] = m.GetFloat("_saturation");

        Color c = m.GetColor("_ColorS");

        vals[10] = c.r;
        vals[11] = c.g;
        vals[12] = c.b;

        return vals;
    }

    public void SetupMaterialFromValues(Material mat, float[] vals)
    {
        // Uses the same 13-value layout as GetColorSetupValuesFromPrefab. A null material or a
        // shorter array leaves the material untouched.
        if (!mat || vals.Length < 13)
            return;

        mat.SetFloat("Rh", vals[0]);
        mat.SetFloat("Gh", vals[1]);
        mat.SetFloat("Bh", vals[2]);

        mat.SetFloat("Rm", vals[3]);
        mat.SetFloat("Gm", vals[4]);
        mat.SetFloat("Bm", vals[5]);

        mat.SetFloat("Rs", vals[6]);
        mat.SetFloat("Gs", vals[7]);
        mat.SetFloat("Bs", vals[8]);

        mat.SetFloat("_saturation", vals[9]);

        mat.SetColor("_ColorS", new Color(vals[10], vals[11], vals[12])); // color coefs for sum of all shifts
    }

    public string GetResolutionText()
    {
        int resX = Screen.width, resY = Screen.height;

        // Example: 1920x1080 at 0.65 gives "1248x702".
        if (resolution < 1)
        {
            float m = resolution;
            resX = (int)(resX * m);
            resY = (int)(resY * m);
        }

        return string.Empty + resX + "x" + resY;
    }
}
