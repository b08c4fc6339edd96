/*
 * Registers the settings list set in the inspector and exposes static lookups by name. Awake
 * stores the instance in Me and initializes each setting's widget for its Kind with its name and
 * default. StateValue and SliderValue read the current value from that widget, so they need Awake
 * to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSettings : MonoBehaviour
{
    public enum SettingKind { OnOff, State, Slider }
    public enum SettingState { One, Two, Three, Four }

    /// <summary>
    /// Only the widget field matching Kind is used; the other two are not read.
    /// </summary>
    [System.Serializable]
    public class GameSetting
    {
        public string Name;
        public SettingKind Kind;
        public GUISettingOnOff objOnOff;
        public GUISettingState objState;
        public GUISettingSlider objSlider;
        public bool DefaultOnOff;
        public SettingState DefaultState;
        public float DefaultSlider;
    }

    public static GameSettings Me = null;

    public List<GameSetting> AllSettings = new List<GameSetting>();
    void Awake()
    {		
        Me = this;

        foreach (GameSetting setting in AllSettings)
        {
            switch (setting.Kind)
            {
                case SettingKind.OnOff:
                    setting.objOnOff.Initialize(setting.Name, setting.DefaultOnOff);
                    break;
                case SettingKind.State:
                    setting.objState.Initialize(setting.Name, setting.DefaultState);
                    break;
                case SettingKind.Slider:
                    setting.objSlider.Initialize(setting.Name, setting.DefaultSlider);
                    break;

                default: break;
            }
        }
    }

    /// <summary>
    /// Searches linearly by both Kind and Name. With duplicate names the first match wins, and an
    /// unknown name logs an error and returns One.
    /// </summary>
    public static SettingState StateValue(string settingName)
    {
        foreach (GameSetting setting in Me.AllSettings)
        {
            if (setting.Kind == SettingKind.State && setting.Name == settingName)
            {
                return setting.objState.State;
            }
        }
        Debug.LogError(settingName + " NOT FOUND!");
        return SettingState.One;
    }

    /// <summary>
    /// Uses the same search for sliders; a missing name logs an error and returns 0.
    /// </summary>
    public static float SliderValue(string settingName)
    {
        foreach (GameSetting setting in Me.AllSettings)
        {
            if (setting.Kind == SettingKind.Slider && setting.Name == settingName)
            {
                return setting.objSlider.Value;
            }
        }
        Debug.LogError(settingName + " NOT FOUND!");
        return 0f;
    }
}
