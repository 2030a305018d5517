/*
 * Three diagnostic components: one that removes its GameObject on wake, a smoothed frame-time
 * meter, and a texture memory report. ProfilingTest enables the profiler and builds its report two
 * seconds after Start and on each button click. It shows the report in an optional Text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

public class DestroyIfGameBuilded : MonoBehaviour
{
    private void Awake()
    {
        // Destroys the whole GameObject, not just this component.
        Destroy(this.gameObject);
    }
}

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    public float fps;
    public float msec;

    void Update()
    {
        // A moving average that weights each new frame by 0.1; at a steady 0.02 s it settles near
        // 20 ms and 50 fps.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        msec = deltaTime * 1000.0f;
        fps = 1.0f / deltaTime;
    }
}


public class ProfilingTest : MonoBehaviour
{
    public int textureCount = 0;
    public long totalTextureMemorySize = 0;

    public string text = string.Empty;
    public Text textUI; 
    public Button buttonUI;

    // Start is called before the first frame update
    void Start()
    {
        UnityEngine.Profiling.Profiler.enableBinaryLog = true;
        UnityEngine.Profiling.Profiler.enabled = true;
        Invoke("LogMemory", 2);
        if (buttonUI != null)
            buttonUI.onClick.AddListener(LogMemory);
    }

    void LogMemory()
    {
        text = string.Empty;
        textureCount = 0;
        totalTextureMemorySize = 0;

        HideFlags hideFlagsHas1 = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
        HideFlags hideFlagsHas2 = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable | HideFlags.DontUnloadUnusedAsset;

        // Finds every loaded Texture, hidden ones included; the header count covers them all,
        // before any are skipped.
        Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
        text += "number of textures: " + textures.Length + " || ";
        // Byte counts divided by 1,000,000 give megabytes.
        text += "total_" + (Profiler.GetTotalReservedMemoryLong() / 1000000f) + " || ";
        text += "unused_" + (Profiler.GetTotalUnusedReservedMemoryLong() / 1000000f) + " || ";
        for (int i = 0; i < textures.Length; i++) {
            // Only hideFlags exactly equal to one of the three combinations are skipped; the if
            // guards just the continue.
            if (textures[i].hideFlags == (HideFlags.HideAndDontSave)||
                textures[i].hideFlags == hideFlagsHas1 ||
                textures[i].hideFlags == hideFlagsHas2)
                continue;

                textureCount++;
            long textureMemorySize = Profiler.GetRuntimeMemorySizeLong(textures[i]);
            var s = textures[i].name +" || ";
            text += s;
            Debug.Log(s);
            totalTextureMemorySize += textureMemorySize;

        }
        if (textUI != null) {
            textUI.text = text;
        }
    }
}
