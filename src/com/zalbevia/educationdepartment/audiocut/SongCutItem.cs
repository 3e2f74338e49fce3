/*
 * Represents one cut clip on the flight timeline: it sizes itself to the clip's share of the
 * timeline, turns its horizontal position into StartTime and EndTime, and lets the user drag it.
 * During a drag the item's left edge is clamped to the timeline, then
 * FlightTimelineMatchModule.CheckInvaild may snap it beside a neighbour or mark it invalid. On
 * release an invalid item goes back to where the drag began, while a valid one records its new
 * times and marks the timeline as changed. Items sort by StartTime, which the merge uses to order
 * clips.
 */
using com.zalbevia.educationdepartment.audiocut;
using com.zalbevia.educationdepartment.utils;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.zalbevia.educationdepartment.audiocut
{
    public class SongCutItem : MonoBehaviour,System.IComparable<SongCutItem>
    {
        /// <summary>
        /// Cut id; it also names the clip's wav file in the cut-song folder.
        /// </summary>
        [SerializeField]
        public int Id;

        /// <summary>
        /// Seconds from the timeline start, set by SetPosition, which puts EndTime at StartTime
        /// plus the clip length.
        /// </summary>
        [SerializeField]
        public float StartTime;
        [SerializeField]
        public float EndTime;
        [SerializeField]
        public string song_fliePath;

        [SerializeField]
        private RawImage image;

        private float m_time,m_flight_total_time;
        private Image m_timeline_image;

        public RectTransform rectTransform { get { return image.rectTransform; } }
        public void SetSongCutItem(int id,float time, float flight_total_time, Image timeline_image, Texture2D texture2D)
        {
            Id = id;
            m_time = time;
            m_flight_total_time = flight_total_time;
            m_timeline_image = timeline_image;
            image.texture = texture2D;
            //计算minx
            RectTransform timelinerect = m_timeline_image.rectTransform;
            // minx is the timeline's left edge in world x: its position minus half its world
            // width.
            minx = timelinerect.position.x - PositionTransUtils.WorldRect(timelinerect).width / 2; 

            Vector2 vector2 = this.rectTransform.sizeDelta;
            // Width is the clip's share of the timeline: 30 s of 240 on a 600-wide timeline gives
            // 75.
            vector2.x = m_timeline_image.rectTransform.rect.width * time / m_flight_total_time;
            vector2.y = m_timeline_image.rectTransform.rect.height;
            this.rectTransform.sizeDelta = vector2;
            song_fliePath = getCutFilePath();
        }

        private Vector3 m_offset;
        Vector3 originalPoint;
        private float minx;
        /// <summary>
        /// Holds the result of the last drag event over the timeline; it starts true, so an item
        /// never checked there returns to its start on release.
        /// </summary>
        private bool isInvaild = true;
        public void SetPosition(Vector3 pos)
        {
            PositionTransUtils.SetPCPosition(rectTransform, pos);
            Rect worldRect = PositionTransUtils.WorldRect(rectTransform);
            // World offset from minx as a share of the timeline: 150 units past minx on a
            // 600-wide, 240 s timeline gives 60 s.
            StartTime = m_flight_total_time * (worldRect.x - minx) / PositionTransUtils.WorldRect(m_timeline_image.rectTransform).width;
            EndTime = StartTime + m_time;
        }

        public void beginDragPerform(BaseEventData data)
        {
            PointerEventData eventData = data as PointerEventData;
            Vector3 pos;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out pos);
            // Keeps the grab point so the item doesn't jump under the pointer.
            m_offset = transform.position - pos;
            // Where the item returns if the drop is invalid.
            originalPoint = PositionTransUtils.GetPCPosition(rectTransform);
        }
        public void onDragPerform(BaseEventData data)
        {
            PointerEventData eventData = data as PointerEventData;
            Vector3 mouseWorldPos;
            RectTransform timelinerect = m_timeline_image.rectTransform;
            // Drag events outside the timeline leave the item where it was.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(timelinerect, eventData.position, eventData.pressEventCamera, out mouseWorldPos))
            {
                Vector3 position = this.rectTransform.transform.position;
                // The clamp below works on the item's left edge; the pivot is at its centre.
                position.x = mouseWorldPos.x + m_offset.x - PositionTransUtils.WorldRect(this.rectTransform).width / 2;
              
                Vector3 edge = position;
                //左界超出
                float width = PositionTransUtils.WorldRect(timelinerect).width;
                if (timelinerect.position.x - width / 2 > edge.x)
                {
                    position.x = timelinerect.position.x - PositionTransUtils.WorldRect(timelinerect).width / 2;
                }
                else
                {
                    //右界超出
                    edge = position;
                    edge.x = edge.x + PositionTransUtils.WorldRect(this.rectTransform).width;

                    if (timelinerect.position.x + width / 2 < edge.x)
                    {
                        position.x = timelinerect.position.x + PositionTransUtils.WorldRect(timelinerect).width / 2 - PositionTransUtils.WorldRect(this.rectTransform).width;
                    }
                }
                // Turns the clamped left edge back into the centre before moving.
                position.x += PositionTransUtils.WorldRect(this.rectTransform).width / 2;
                this.transform.position = position;


                Vector3 checkedPosition = position;
                // CheckInvaild may shift checkedPosition to snap the item beside a neighbour.
                isInvaild = FlightTimelineMatchModule.Instance.CheckInvaild(rectTransform, ref checkedPosition, this) ;
                if (checkedPosition != position)
                {
                    this.transform.position = checkedPosition;
                }
            }
        }
        public void endDargPerform(BaseEventData data)
        {
            if (isInvaild)
            {
                MessageWindow.Instance.ShowInvaildMessage();
                SetPosition(originalPoint);
            }
            else
            {
                FlightTimelineMatchModule.Instance.isSongCutChange = true;
                // Reading the position again recomputes StartTime and EndTime after any snap.
                SetPosition(PositionTransUtils.GetPCPosition(rectTransform));
            }
        }

        private string getCutFilePath()
        {
            string songCutDir = PathManager.SavePath_CutSongDir;
            if (!Directory.Exists(songCutDir))
            {
                Directory.CreateDirectory(songCutDir);
            }

            return songCutDir + "/" + string.Format("{0}.wav", Id);
        }

        public int CompareTo(SongCutItem other)//升序
        {
            // Ascending by StartTime; items with equal times have no set order after List.Sort.
            return StartTime.CompareTo(other.StartTime);
        }
    }
}
