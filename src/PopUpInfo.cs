/*
 * Holds UI references animated with LeanTween. ScaleUp bounces PopUp up to full size, sets its
 * first child's text, schedules the shrink and sends the text to a native Android method. MoveIn
 * and MoveOut slide MovingPanel to the In or Out marker in 0.25 s.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PopUpInfo
{
    [Header("PopUpInfo")]
    public GameObject PopUp;
    public string Text;

    [Header("InOutInfo")]
    public GameObject Out;
    public GameObject In;
    public GameObject MovingPanel;
    public GameObject InButton;
    public GameObject OutButton;

    public void ScaleUp(float time)
    {
        PopUp.SetActive(true);
        LeanTween.scale(PopUp.GetComponent<RectTransform>(), Vector3.one, 1f).setEase(LeanTweenType.easeOutBounce);
        PopUp.transform.GetChild(0).GetComponent<Text>().text = Text;
        DeScale(time);

        // Needs the Android runtime; the Java class handle is disposed when the using block ends.
        using (AndroidJavaClass class1 = new AndroidJavaClass("com.zalnerio.pro.MainActivity"))
        {
            class1.CallStatic("ShowMsg", "PopUpInfo + " + Text);
        }
    }

    /// <summary>
    /// ScaleUp calls this at once, so time counts from the start of the grow: time 3 shrinks from 3
    /// s to 4 s.
    /// </summary>
    public void DeScale(float time)
    {
        LeanTween.scale(PopUp.GetComponent<RectTransform>(), Vector3.zero, 1f).setDelay(time);
    }

    public void MoveOut()
    {
        LeanTween.move(MovingPanel, Out.transform.position, 0.25f).setEase(LeanTweenType.easeInOutBack);
    }

    public void MoveIn()
    {
        LeanTween.move(MovingPanel, In.transform.position, 0.25f).setEase(LeanTweenType.easeInOutBack);
    }
}
