/*
 * Drags the start marker of an audio cut along the wave image and shows the chosen start as mm:ss.
 * While dragging, the marker moves only when the pointer is over the wave image and
 * toolModule.isFrontEnd accepts the x. On release, AudioEditModule recomputes the cut time and
 * then rebuilds the cut wave image. setStartLineTime places the marker from a time instead of a
 * pointer.
 */
using com.zalbevia.educationdepartment.utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.zalbevia.educationdepartment.audiocut
{
    public class StartLineCuterOperation : MonoBehaviour
    {
        [SerializeField]
        AudioEditModule audioEditModule;
        [SerializeField]
        AudioCutToolModule toolModule;

        [SerializeField]
        Image self;
        [SerializeField]
        Text select_time_display;


        public void beginDragPerform(BaseEventData data)
        {
        }
        public void onDragPerform(BaseEventData data)
        {
            PointerEventData eventData = data as PointerEventData;
            // The pointer is converted into the tool module's space using the canvas camera.
            Vector2 vector2 = PositionTransUtils.UIPointerToCavansPosition(eventData.position, toolModule.GetComponent<RectTransform>(), self.canvas.worldCamera);
            if (RectTransformUtility.RectangleContainsScreenPoint(toolModule.audioWaveImg.rectTransform, eventData.position) && toolModule.isFrontEnd(vector2.x))
            {
                Vector3 localPosition = self.rectTransform.localPosition;
                localPosition.x = vector2.x;
                self.rectTransform.localPosition = localPosition;
            }
            
            // The label is refreshed on every drag event, even when the marker didn't move.
            float startTime = toolModule.getStartTime(audioEditModule.totalTime);
            select_time_display.text = string.Format("{0:D2}:{1:D2}", (int)startTime /60 , (int)startTime % 60);
        }
        public void endDargPerform(BaseEventData data)
        {
            // The cut time is updated before the cut wave image is rebuilt.
            audioEditModule.UpdateCutTime();
            audioEditModule.CreateCutWaveImg();
        }

        public void setStartLineTime(float startTime, float totalTime)
        {
            //输入时间 求与宽度
            Vector2 vector2 = self.rectTransform.anchoredPosition;
            // 120 s of 240 on a 500-wide wave image puts the marker at x 250.
            vector2.x = toolModule.audioWaveImg.rectTransform.rect.width * startTime/totalTime;
            self.rectTransform.anchoredPosition = vector2;

            // An inactive marker only moves; OnEnable refreshes the text when it is shown.
            if (!gameObject.activeSelf) { return; }

            select_time_display.text = string.Format("{0:D2}:{1:D2}", (int)startTime / 60, (int)startTime % 60);
        }

        private void OnEnable()
        {
            // Reads the start time back from the tool module, so the label matches the marker's
            // position when shown.
            float startTime = toolModule.getStartTime(audioEditModule.totalTime);
            select_time_display.text = string.Format("{0:D2}:{1:D2}", (int)startTime /60, (int)startTime %60);
        }

        // Start is called before the first frame update
        void Start()
        {
            // Replaces the inspector-assigned Image with this object's own Image.
            self = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
