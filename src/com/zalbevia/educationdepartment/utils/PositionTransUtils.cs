using UnityEngine;

namespace com.zalbevia.educationdepartment.utils
{
    public static class PositionTransUtils
    {
        /// <summary>
        /// The rect in world space, from its corners.
        /// </summary>
        public static Rect WorldRect(this RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        }

        public static Vector3 GetPCPosition(RectTransform rectTransform)
        {
            return rectTransform.position;
        }

        public static void SetPCPosition(RectTransform rectTransform, Vector3 position)
        {
            rectTransform.position = position;
        }

        public static void SetAnchoredPosition(RectTransform rectTransform, float x)
        {
            Vector2 anchoredPosition = rectTransform.anchoredPosition;
            anchoredPosition.x = x;
            rectTransform.anchoredPosition = anchoredPosition;
        }

        /// <summary>
        /// The pointer in rectTransform's local space.
        /// </summary>
        public static Vector2 UIPointerToCavansPosition(Vector2 screenPosition, RectTransform rectTransform, Camera camera)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPosition, camera, out localPoint);
            return localPoint;
        }
    }
}
