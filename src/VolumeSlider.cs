/*
 * Drives an AudioMixer volume from a 0..1 slider and keeps the choice in PlayerPrefs. Awake loads
 * the saved value, or stores the default on first launch, puts it on the slider and the mixer, and
 * then subscribes to slider changes. Each change is clamped, converted to decibels, applied and
 * saved at once. OnEnable and Start re-apply the slider's current value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

[DisallowMultipleComponent]
public sealed class VolumeSlider : MonoBehaviour
{
    [SerializeField]
    private string _exposedParameter = "MasterVolume";

    [Header("UI")]
    [SerializeField]
    private Slider _slider;

    [Header("Audio")]
    [SerializeField]
    private AudioMixer _mixer;

    [Header("Save")]
    [SerializeField]
    private string _playerPrefsKey = "MasterVolume_Linear01";

    [Header("Default (first launch)")]
    [Range(0f, 1f)]
    [SerializeField]
    private float _defaultLinear01 = 0.5f;

    [Header("dB Range")]
    [SerializeField]
    private float _muteDb = -80f;

    [SerializeField]
    private float _minLinearForDb = 0.0001f;

    private void Awake()
    {
        if (_slider == null || _mixer == null)
        {
            Debug.LogError("VolumeSlider: не назначены ссылки", this);
            // Disabling here also keeps Start from running, and Start does not check the
            // references itself.
            enabled = false;
            return;
        }

        float initial;
        if (!PlayerPrefs.HasKey(_playerPrefsKey))
        {
            initial = Mathf.Clamp01(_defaultLinear01);
            PlayerPrefs.SetFloat(_playerPrefsKey, initial);
            PlayerPrefs.Save();
        }
        else
        {
            initial = Mathf.Clamp01(PlayerPrefs.GetFloat(_playerPrefsKey, _defaultLinear01));
        }

        // The value is set without notifying, so loading does not fire OnSliderChanged and save
        // again.
        _slider.SetValueWithoutNotify(initial);
        ApplyToMixer(initial);

        _slider.onValueChanged.AddListener(OnSliderChanged);
    }

    private void OnEnable()
    {
        if (_slider != null)
        {
            ApplyToMixer(_slider.value);
        }
    }

    private void Start()
    {
        ApplyToMixer(_slider.value);
    }

    private void OnDestroy()
    {
        if (_slider != null)
        {
            _slider.onValueChanged.RemoveListener(OnSliderChanged);
        }
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
            PlayerPrefs.Save();
    }

    private void OnSliderChanged(float value)
    {
        value = Mathf.Clamp01(value);

        ApplyToMixer(value);

        PlayerPrefs.SetFloat(_playerPrefsKey, value);
        PlayerPrefs.Save();
    }

    private void ApplyToMixer(float linear01)
    {
        float db;

        // Zero or below goes straight to _muteDb, because the logarithm of zero is undefined.
        if (linear01 <= 0f)
        {
            db = _muteDb;
        }
        else
        {
            // перевод 0..1 в dB с ограниченным минимумом
            db = Mathf.Log10(Mathf.Max(_minLinearForDb, linear01)) * 20f;
        }

        // Decibels are 20 times log10 of the level. A level of 1 gives 0 dB and 0.5 gives about -6
        // dB. Anything under 0.0001 is raised to 0.0001, which gives -80 dB with the defaults.
        _mixer.SetFloat(_exposedParameter, db);
    }
}
