/*
 * Links the settings UI to Unity quality levels and to SaveData. The saved slider position and the
 * post-processing flag are restored into their controls, and changes to the controls are stored
 * and persisted through GSF_SaveLoad.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsSettings : MonoBehaviour
{
    public void SetSliderValueToLastTime(Slider graphicsSlider)
    {
        graphicsSlider.value = SaveData.Instance.qualitysetting;
    }


    public void ChangeQuality(int level)
    {
        QualitySettings.SetQualityLevel(level);
    }
    /// <summary>
    /// Maps the three slider steps to quality levels 0, 2 and 4 and skips the levels in between.
    /// For example, a slider at 1.7 truncates to 1 and selects level 2. Values outside 0 to 2
    /// change nothing.
    /// </summary>
    public void value(Slider slider)
    {
        switch ((int)slider.value)
        {
            case 0:
                this.ChangeQuality(0);
                break;
            case 1:
                this.ChangeQuality(2);
                break;
            case 2:
                this.ChangeQuality(4);
                break;
        }
    }
    /// <summary>
    /// Applies the same mapping for callers that pass an integer instead of a slider.
    /// </summary>
    public void value(int value)
    {
        switch (value)
        {
            case 0:
                this.ChangeQuality(0);
                break;
            case 1:
                this.ChangeQuality(2);
                break;
            case 2:
                this.ChangeQuality(4);
                break;
        }
    }
    public void SaveQuality(Slider qualityslider)
    {
        SaveData.Instance.qualitysetting = (int)qualityslider.value;
        GSF_SaveLoad.SaveProgress();

    }
    public void Toggle(Toggle toggle)
    {
        toggle.isOn = SaveData.Instance.Postprocessing;
    }

    public void ToggleChange(Toggle toggle)
    {
        SaveData.Instance.Postprocessing = toggle.isOn;
        GSF_SaveLoad.SaveProgress();
    }
}
