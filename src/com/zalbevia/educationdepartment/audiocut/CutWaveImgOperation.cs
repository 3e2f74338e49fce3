/*
 * Lets the cut-waveform preview be dragged onto a timeline found by the name
 * "flight_timeline_matching". beginDragPerform records the image's position and size, asks
 * FlightTimelineMatchModule for the size of a song item matching the current cut length, and
 * stores the pointer offset. While the pointer is over the timeline, the image takes that size, is
 * kept horizontally inside the timeline and is checked by CheckInvaild; elsewhere it follows the
 * pointer at its original size. On drop over the timeline, a valid place goes to SetSongItem and
 * an invalid one shows a message. In every case the image then snaps back to where it started.
 */
using com.zalbevia.educationdepartment.utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.zalbevia.educationdepartment.audiocut
{
    public class CutWaveImgOperation : MonoBehaviour
    {
        RectTransform timeline_rt;
        Vector3 originalPoint;
        Vector2 originalSiceDelta;
        Vector3 m_offset;

        RectTransform m_rt;
        Vector2 songcut_sizeDelta;

        /// <summary>
        /// Starts as invalid and is recomputed on every drag step over the timeline.
        /// m_isSongCutItem records whether the image currently has the timeline item size.
        /// </summary>
        bool isInvaild = true;
        bool m_isSongCutItem;
        void Start()
        {
            // If no object has that name, GameObject.Find returns null and this line throws.
            timeline_rt = GameObject.Find("flight_timeline_matching").GetComponent<RectTransform>();
            m_rt = gameObject.GetComponent<RectTransform>();
        }

        /// <summary>
        /// 開始拖拽
        /// </summary>
        /// <param name="data"></param>
        public void beginDragPerform(BaseEventData data)
        {
            PointerEventData eventData = data as PointerEventData;
            //original point
            originalPoint = m_rt.position;
            originalSiceDelta = new Vector2(m_rt.sizeDelta.x, m_rt.sizeDelta.y);
            // The timeline item size is fetched once per drag, from the cut length in
            // AudioEditModule.
            songcut_sizeDelta = FlightTimelineMatchModule.Instance.GetSongItemSizeDelta(AudioEditModule.Instance.GetCutSongTime());
            RectTransformUtility.ScreenPointToWorldPointInRectangle(m_rt, eventData.position, eventData.pressEventCamera, out Vector3 globalMousePos);
            // The offset keeps the grabbed point under the pointer when the image moves freely.
            m_offset = transform.position - globalMousePos;
        }

        /// <summary>
        /// 拖拽時發生
        /// </summary>
        /// <param name="eventData"></param>
        public void onDragPerform(BaseEventData eventData)
        {
            PointerEventData draggedEvent = eventData as PointerEventData;

            // While no flight time is set, drag movement is ignored.
            if (FlightTimelineMatchModule.Instance.isFlightTimeUnset)
            {
                Debug.Log("未设置时长");
                return;
            }
            if (RectTransformUtility.RectangleContainsScreenPoint(timeline_rt, draggedEvent.position))
            {
                SetDraggedPosition(draggedEvent, true);
            }
            else
            {
                SetDraggedPosition(draggedEvent, false);
            }

        }


        public void endDargPerform(BaseEventData eventData)
        {
            // The drop acts only if the last drag step was over the timeline. A drop elsewhere
            // just restores the image.
            if (m_isSongCutItem)
            {
                if (isInvaild)
                {
                    MessageWindow.Instance.ShowInvaildMessage();
                }
                else
                {
                    FlightTimelineMatchModule.Instance.SetSongItem(m_rt);
                }
            }
            m_rt.position = originalPoint;
            m_rt.sizeDelta = originalSiceDelta;
            // Clearing the flag matches the restored original size, so the next drag starts in the
            // off-timeline state.
            m_isSongCutItem = false;
        }


        void SetDraggedPosition(PointerEventData eventData, bool isSongCut)
        {
            // The size changes only when the pointer crosses the timeline border, not on every
            // drag step.
            if (m_isSongCutItem != isSongCut)
            {
                SetWaveImgSize(isSongCut);
                m_isSongCutItem = isSongCut;
            }
            if (!gameObject.activeSelf) { return; }
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_rt, eventData.position, eventData.pressEventCamera, out Vector3 globalMousePos))
            {
                if (!m_isSongCutItem)
                {
                    m_rt.position = globalMousePos + m_offset;
                    isInvaild = false;
                    return;
                }
                // The y position comes from the timeline and the x position from the pointer, so
                // the item snaps into the timeline's row.
                Vector3 globalPostion = timeline_rt.transform.position;
                globalPostion.x = globalMousePos.x;
                Vector2 leftPoint;
                Vector2 rightPoint;

                leftPoint = globalPostion;
                // The left edge is tested first; the right edge is tested only when the left edge
                // is inside. Example: timeline centre 0 and width 10, item width 4, pointer at -4
                // gives a left edge of -6, so x is clamped to 0 - 5 + 2 = -3.
                leftPoint.x =  leftPoint.x - m_rt.WorldRect().width / 2;
                if (!RectTransformUtility.RectangleContainsScreenPoint(timeline_rt, leftPoint))
                {
                    globalPostion.x = timeline_rt.position.x - timeline_rt.WorldRect().width / 2 + m_rt.WorldRect().width / 2;
                }
                else
                {
                    rightPoint = globalPostion;
                    rightPoint.x = rightPoint.x + m_rt.WorldRect().width / 2;
                    if (!RectTransformUtility.RectangleContainsScreenPoint(timeline_rt, rightPoint))
                    {
                        globalPostion.x = timeline_rt.position.x + timeline_rt.WorldRect().width / 2 - m_rt.WorldRect().width / 2;
                    }
                }
                PositionTransUtils.SetPCPosition(m_rt, globalPostion);

                Vector3 oldPosition = globalPostion;
                // CheckInvaild may move the position by ref, and the item is placed again only
                // when it did.
                isInvaild = FlightTimelineMatchModule.Instance.CheckInvaild(m_rt, ref globalPostion);
                if (globalPostion != oldPosition)
                {
                    PositionTransUtils.SetPCPosition(m_rt, globalPostion);
                }
            }
        }

        /// <summary>
        /// 設置波紋大小
        /// </summary>
        /// <param name="isSongCut"></param>
        void SetWaveImgSize(bool isSongCut)
        {
            m_rt.sizeDelta = isSongCut ? songcut_sizeDelta : originalSiceDelta;
        }


    }
}
