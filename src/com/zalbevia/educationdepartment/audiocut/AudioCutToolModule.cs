/*
 * Converts between cut-line positions and times on the waveform: a line's anchored x divided by
 * the waveform width, times the total, is its time. The set methods show a line, hand its
 * placement to that line's operation component and remember the width and total used, which
 * reventGui reads to put the lines back at the same times after the waveform changes width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.zalbevia.educationdepartment.audiocut
{
    /// <summary>
    /// Cut overlay over the waveform: the start and end lines and the play-position line. A line at
    /// time t of total stands at x = wave width * t / total.
    /// </summary>
    public class AudioCutToolModule : MonoBehaviour
    {
        public Image startLineImg;
        public Image endLineImg;
        public RawImage audioWaveImg;

        [SerializeField]
        Image displayLineImg;
        [SerializeField]
        StartLineCuterOperation startLineCuterOperation;
        [SerializeField]
        EndLineCuterOperation endLineCuterOperation;

        /// <summary>
        /// 线条所在的波形宽度与总时长
        /// </summary>
        float lineWaveWidth;
        float lineTotalTime;

        float waveWidth { get { return audioWaveImg.rectTransform.rect.width; } }

        public float getStartTime(float totalTime)
        {
            // Example: total 60 s, waveform 800 wide, start line at anchored x 200 gives 60 * 200
            // / 800 = 15 s.
            return totalTime * startLineImg.rectTransform.anchoredPosition.x / waveWidth;
        }

        public float getEndTime(float totalTime)
        {
            return totalTime * endLineImg.rectTransform.anchoredPosition.x / waveWidth;
        }

        public int getCutTime(float totalTime)
        {
            // The difference is truncated: 47.9 s minus 15 s is 32.9, returned as 32.
            return (int)(getEndTime(totalTime) - getStartTime(totalTime));
        }

        public float getStartPixel(int width)
        {
            // Maps the same fraction onto another width, e.g. x 200 of 800 on a 2048-wide texture
            // gives 512.
            return width * startLineImg.rectTransform.anchoredPosition.x / waveWidth;
        }

        public float getEndPixel(int width)
        {
            return width * endLineImg.rectTransform.anchoredPosition.x / waveWidth;
        }

        public bool isFrontEnd(float x)
        {
            // Compares with localPosition, which is measured from the parent's pivot rather than
            // from the left edge used by anchoredPosition; x must be given in that local space.
            return x < endLineImg.rectTransform.localPosition.x;
        }

        public bool isBehindStart(float x)
        {
            return x > startLineImg.rectTransform.localPosition.x;
        }

        public void setStartLineTime(float startTime, float totalTime)
        {
            startLineImg.gameObject.SetActive(true);
            startLineCuterOperation.setStartLineTime(startTime, totalTime);
            lineWaveWidth = waveWidth;
            lineTotalTime = totalTime;
        }

        public void setEndLineTime(float endTime, float totalTime)
        {
            endLineImg.gameObject.SetActive(true);
            endLineCuterOperation.setEndLineTime(endTime, totalTime);
            lineWaveWidth = waveWidth;
            lineTotalTime = totalTime;
        }

        public void HideLines()
        {
            startLineImg.gameObject.SetActive(false);
            endLineImg.gameObject.SetActive(false);
            displayLineImg.gameObject.SetActive(false);
        }

        public void setDisplayLine(float displayTime, float totalTime)
        {
            displayLineImg.gameObject.SetActive(true);
            Vector2 vector2 = displayLineImg.rectTransform.anchoredPosition;
            vector2.x = waveWidth * displayTime / totalTime;
            displayLineImg.rectTransform.anchoredPosition = vector2;
        }

        /// <summary>
        /// 波形按新宽度重绘后，把线条放回原来的时间
        /// </summary>
        public void reventGui()
        {
            // lineWaveWidth stays 0 until a set method has run, so there is nothing to restore and
            // the division below cannot be by zero.
            if (lineWaveWidth == 0)
            {
                return;
            }
            // Seconds per unit of the old width, taken before the set calls below overwrite
            // lineWaveWidth. Example: lines set at width 800 with total 60 give 0.075, so a start
            // line at 200 is restored as 15 s on the new width.
            float scale = lineTotalTime / lineWaveWidth;
            float startTime = startLineImg.rectTransform.anchoredPosition.x * scale;
            float endTime = endLineImg.rectTransform.anchoredPosition.x * scale;
            float displayTime = displayLineImg.rectTransform.anchoredPosition.x * scale;
            if (startLineImg.gameObject.activeSelf) setStartLineTime(startTime, lineTotalTime);
            if (endLineImg.gameObject.activeSelf) setEndLineTime(endTime, lineTotalTime);
            if (displayLineImg.gameObject.activeSelf) setDisplayLine(displayTime, lineTotalTime);
        }
    }
}
