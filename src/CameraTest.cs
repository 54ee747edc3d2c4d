/*
 * Keeps one persistent camera object that measures the display's native resolution and switches
 * the screen to a supported resolution with the same aspect ratio. Awake enforces the single
 * instance and creates the lists. Start runs a coroutine that reads the display size over several
 * frames and computes its width-to-height ratio. It then calls SetResolution, which filters
 * Screen.resolutions by that ratio, applies the first match and scales the child "Quad" to fill
 * the orthographic view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraTest : MonoBehaviour
{
    protected Camera camera;
    private static CameraTest instance = null;
    private Transform quadTrans;

    public Resolution displayResolution;
    public float displayAspectRatio;

    private RenderTexture targetTex;
    public Vector2 internalResolution;
    private List<Resolution> supportedResolutions;
    private List<Resolution> matchedAspectRatioResolutions;

    public static CameraTest Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // Any later copy destroys its own GameObject and returns early, so the first instance and
        // its fields stay in place.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);
        camera = GetComponent<Camera>();
        quadTrans = transform.Find("Quad");
        supportedResolutions = new List<Resolution>();
        matchedAspectRatioResolutions = new List<Resolution>();

        Debug.Log("CT res: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);
    }

    void Start()
    {
        StartCoroutine(InitDisplayResolution());
    }

    private IEnumerator InitDisplayResolution()
    {
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            displayResolution = Screen.currentResolution;
        }
        else
        {
            // While fullscreen, the code leaves fullscreen and waits two frames before reading the
            // desktop size, then restores the saved mode.
            if (Screen.fullScreen)
            {
                Resolution r = Screen.currentResolution;
                Screen.fullScreen = false;
                yield return null;
                yield return null;
                displayResolution = Screen.currentResolution;
                Screen.SetResolution(r.width, r.height, true);
                yield return null;
            }
            else
            {
                displayResolution = Screen.currentResolution;
            }
        }

        // Example: 1920x1080 gives about 1.778.
        displayAspectRatio = ((float)displayResolution.width) / ((float)displayResolution.height);
        Debug.Log(displayResolution);
        Debug.Log(displayAspectRatio);
        SetResolution();
    }

    private void SetResolution()
    {
        Debug.Log("--- Supported ---");
        foreach (Resolution r in Screen.resolutions)
        {
            supportedResolutions.Add(r);
        }

        Debug.Log("--- Matched Aspect ---");
        for (int i = 0; i < supportedResolutions.Count; i++)
        {
            float ratio = ((float)supportedResolutions[i].width) / ((float)supportedResolutions[i].height);
            if (ratio == displayAspectRatio)
            {
                Debug.Log(supportedResolutions[i]);
                matchedAspectRatioResolutions.Add(supportedResolutions[i]);
            }
        }

        // When no mode matches the ratio exactly, the display's own resolution is used, so index 0
        // below always exists.
        if (matchedAspectRatioResolutions.Count == 0)
        {
            matchedAspectRatioResolutions.Add(displayResolution);
        }

        Screen.SetResolution(matchedAspectRatioResolutions[0].width, matchedAspectRatioResolutions[0].height, Screen.fullScreen);
        // The quad is as tall as the view and as wide as the view times the screen ratio:
        // orthographicSize 5 at 1920x1080 gives 17.78 by 10.
        quadTrans.localScale = new Vector3(camera.orthographicSize * 2 * Screen.width / Screen.height, camera.orthographicSize * 2, 1);
    }
}
