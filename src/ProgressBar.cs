/*
 * Fills a UISlider in fixed stages. Each changeStep snaps the slider to the current target and
 * starts the next stage. Update then fills toward that stage's target over its configured time,
 * clamping at the target. Nothing moves before the first changeStep, and calls after the last
 * stage are ignored.
 */
using UnityEngine;
using util;

public class ProgressBar : MonoBehaviour
{
    public float[] steps { get; set; }
    public float[] stepTimes { get; set; }
    public bool startLoading { get; set; }

    private float stepStart;

    private float stepEnd;

    private int curStep;

    private UISlider slider;

    // Use this for initialization
    void Start()
    {
        slider = gameObject.GetComponent<UISlider>();
        slider.value = 0;
        steps = new float[3]{0.2f, 1f, 1f};
        stepTimes = new float[3]{2f, 1f, 1f};
        curStep = -1;
        stepStart = 0;
        stepEnd = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (curStep >= 0)
        {
            float time = Time.deltaTime;
            float step = stepTimes[curStep];
            // Example: stage 0 fills 0 to 0.2 over 2 s, which is about 0.0017 per frame at 60 fps.
            // Stage 2 runs from 1 to 1 and adds nothing.
            float curTime = (time * (stepEnd - stepStart)) / step;
            if (slider.value + curTime > stepEnd)
            {
                curTime = stepEnd - slider.value;
            }
            slider.value += curTime;
        }
    }

    public void changeStep()
    {
        if (curStep + 1 < steps.Length)
        {
            slider.value = stepEnd;
            curStep++;
            stepStart = stepEnd;
            stepEnd = steps[curStep];
        }
    }
}
