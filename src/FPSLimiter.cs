/*
 * Caps the application's frame rate in Awake, and again whenever Inspector values change during
 * play; when disableVSync is set, vSyncCount is first set to 0 so the target frame rate alone
 * paces frames.
 */
using UnityEngine;

public class FPSLimiter : MonoBehaviour
{
   

    [Header("FPS Limit Settings")]
    [Tooltip("The target frame rate for the application. Set to -1 for unlimited (platform default).")]
    [SerializeField] private int targetFPS = 60; // Target 60 FPS by default, common for 60Hz monitors

    [Tooltip("Should VSync be disabled when limiting FPS? Disabling VSync (count = 0) is often recommended when using targetFrameRate for more precise control, but can cause screen tearing if the limit is different from the monitor's refresh rate.")]
    [SerializeField] private bool disableVSync = true;

    void Awake()
    {
        ApplyFPSLimit();
    }

    void OnValidate()
    {
        if (Application.isPlaying)
        {
            ApplyFPSLimit();
        }
    }

    private void ApplyFPSLimit()
    {
        if (disableVSync)
        {
            QualitySettings.vSyncCount = 0;
        }

        Application.targetFrameRate = targetFPS;
    }

    public void SetTargetFPS(int newTargetFPS, bool enableVSync)
    {
        targetFPS = newTargetFPS;
        // The stored flag is the inverse of the argument, so ApplyFPSLimit leaves the vSyncCount
        // of 1 set below in place; ApplyFPSLimit itself only ever sets VSync to 0.
        disableVSync = !enableVSync;
        if (enableVSync) {
            QualitySettings.vSyncCount = 1;
        }
        ApplyFPSLimit();
    }
}
