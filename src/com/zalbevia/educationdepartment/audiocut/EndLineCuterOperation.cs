/*
 * Controls the end marker of the cut range. setEndLineTime places the marker at endTime/totalTime
 * of the waveform image's width. A drag moves it only while the pointer is over the waveform and
 * toolModule.isBehindStart accepts the new x. The label always shows mm:ss of the end time read
 * back from toolModule. When the drag ends, the new range is pushed into AudioEditModule and the
 * preview is rebuilt.
 */
using com.zalbevia.educationdepartment.utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.zalbevia.educationdepartment.audiocut
{
    public class EndLineCuterOperation : MonoBehaviour
    {
        [SerializeField]
        AudioEditModule audioEditModule;
        /// <summary>
        /// 结束时间显示
        /// </summary>
        [SerializeField]
        Text select_time_display;
        /// <summary>
        /// 当前模块
        /// </summary>
        [SerializeField]
        AudioCutToolModule toolModule;


        /// <summary>
        /// 自身图片
        /// </summary>
        [SerializeField]
        Image self;

        public void setEndLineTime(float endTime, float totalTime)
        {
            Vector2 adjustPosition = self.rectTransform.anchoredPosition;
            // With a waveform width of 600, endTime 30 and totalTime 120, the marker goes to x =
            // 150.
            adjustPosition.x = toolModule.audioWaveImg.rectTransform.rect.width * endTime / totalTime;
            self.rectTransform.anchoredPosition = adjustPosition;
            // The marker moves even while inactive, but the label is updated only when the object
            // is active; OnEnable refreshes it later.
            if (!gameObject.activeSelf) return;

            select_time_display.text = string.Format("{0:D2}:{1:D2}", (int)(endTime / 60), (int)(endTime % 60));
        }

        public void onDragPerform(BaseEventData data)
        {
            PointerEventData eventData = data as PointerEventData;
            Vector2 localPoint = PositionTransUtils.UIPointerToCavansPosition(eventData.position, toolModule.GetComponent<RectTransform>(), self.canvas.worldCamera);
            if (RectTransformUtility.RectangleContainsScreenPoint(toolModule.audioWaveImg.rectTransform, eventData.position) && toolModule.isBehindStart(localPoint.x))
            {
                Vector3 adjustPosition = self.rectTransform.localPosition;
                adjustPosition.x = localPoint.x;
                self.rectTransform.localPosition = adjustPosition;
            }
            // The label is recomputed from the marker even when this drag step did not move it.
            float endTime = toolModule.getEndTime(audioEditModule.totalTime);
            select_time_display.text = string.Format("{0:D2}:{1:D2}", (int)(endTime / 60), (int)(endTime % 60));
        }

        public void endDargPerform(BaseEventData data)
        {
            // The range is updated first because CreateCutWaveImg reads the new start and end
            // times.
            audioEditModule.UpdateCutTime();
            audioEditModule.CreateCutWaveImg();
        }
        private void OnEnable()
        {
            float endTime = toolModule.getEndTime(audioEditModule.totalTime);
            select_time_display.text = string.Format("{0:D2}:{1:D2}", (int)(endTime / 60), (int)(endTime % 60));
        }
        // Start is called before the first frame update
        void Start()
        {
            // This replaces the serialized reference with the Image on this same object.
            self = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {



        }

    }
}
